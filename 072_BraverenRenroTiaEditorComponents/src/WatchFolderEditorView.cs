/*
 * WPF view for the watch-folder editor. It uses itself as the control's DataContext and exposes
 * commands that add or remove items in the model's Folders collection, apply the changes or toggle
 * the enabled state. It listens to the model's property changes to show errors and refresh the
 * command states. Editing is allowed only while the "watchfolders" watcher is disabled, or, once
 * edits are pending, while the model's EnableButtonStatus is false. ComboIndexMediaConverter maps
 * the media bits of FolderWatcherOptions to combo box indexes 0 to 4 and back.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.WatchFolderEditor;
using Braveren.TaltaNia.AssetWatcherService;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.WatchFolderEditor
{
    public class WatchFolderEditorView : View
    {
        /// <summary>
        /// Static, so all view instances share it; ExecuteRemoveFolder removes exactly these items,
        /// and every model property change clears it.
        /// </summary>
        public static ObservableCollection<UiWatchFolder> SelectedFolders = new ObservableCollection<UiWatchFolder>();
        private WatchFolderEditorViewControl _uiElement;
        private UiWatchFolder _selectedCurFolder;
        /// <summary>
        /// Filled on first use by IsFeatureEnabled.
        /// </summary>
        private IPixieHelper _isFeatureEnabled;

        public override string ViewName
        {
            get { return "WatchFolderEditor"; }
        }

        public override FrameworkElement UIElement
        {
            get { return _uiElement; }
        }

        /// <summary>
        /// Commands are created before the control; EnableCommand has no can-execute check.
        /// </summary>
        public WatchFolderEditorView()
        {
            EnableCommand = new ModelCommand(ExecuteEnable, null);
            AddFolderCommand = new ModelCommand(ExecuteAddFolder, CanExecuteAddFolder);
            RemoveFolderCommand = new ModelCommand(ExecuteRemoveFolder, CanExecuteRemoveFolder);
            RemoveAllFoldersCommand = new ModelCommand(ExecuteRemoveAllFolders, CanExecuteRemoveAllFolders);
            ApplyChangesCommand = new ModelCommand(ExecuteApplyChanges, CanExecuteApplyChanges);

            _uiElement = new WatchFolderEditorViewControl();
        }

        public override IModel Model
        {
            get { return base.Model; }
            set
            {
                // Unhooks the previous model so it no longer drives this view.
                if (Model != null)
                    ((INotifyPropertyChanged)Model).PropertyChanged -= OnWatchFolderModelPropertyChanged;

                base.Model = value;
                // The view itself, not the model, is the DataContext, so bindings go through the
                // view's properties.
                _uiElement.DataContext = this;

                if (Model != null)
                    ((INotifyPropertyChanged)Model).PropertyChanged += OnWatchFolderModelPropertyChanged;
            }
        }

        private WatchFolderEditorModel WFModel
        {
            get { return Model as WatchFolderEditorModel; }
        }

        /// <summary>
        /// Detaches from the model after the base shutdown.
        /// </summary>
        public override void Shutdown()
        {
            base.Shutdown();

            if (Model != null)
                ((INotifyPropertyChanged)Model).PropertyChanged -= OnWatchFolderModelPropertyChanged;
        }

        private void OnWatchFolderModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Status":
                    // Only a non-Ok status shows the error, so the reset to Ok at the start of
                    // CanAddFolder shows nothing.
                    if (WFModel.Status != WatchFolderEditorModel.Error.Ok)
                        _uiElement.ShowError();
                    break;

                case "HasUnsavedChanges":
                    ((ModelCommand) ApplyChangesCommand).OnCanExecuteChanged();
                    break;
            }

            // Any model property change, including names not handled above, clears both the shared
            // selection and the list box selection.
            if (SelectedFolders != null)
            {
                SelectedFolders.Clear();
                _uiElement.watchFolderListbox.SelectedItems.Clear();
            }
        }

        public UiWatchFolder SelectedCurFolder
        {
            get { return _selectedCurFolder; }

            // RemoveFolderCommand depends on a selection, so it is re-queried on every change.
            set
            {
                if (_selectedCurFolder != value)
                {
                    _selectedCurFolder = value;
                    OnPropertyChanged("SelectedCurFolder");
                    ((ModelCommand)RemoveFolderCommand).OnCanExecuteChanged();
                }
            }
        }

        public ICommand AddFolderCommand { get; private set; }
        public ICommand EnableCommand { get; private set; }
        public ICommand RemoveFolderCommand { get; private set; }
        public ICommand RemoveAllFoldersCommand { get; private set; }
        public ICommand ApplyChangesCommand { get; private set; }

        private void ExecuteEnable(object param)
        {
            // When the button's current text equals the translated Enable string, the list is
            // disabled and its selection cleared; otherwise, the list is re-enabled. All four
            // command states are refreshed afterwards.
            if (StringTranslator.GetString("Braveren.RenroTia.EditorComponents.WatchFolderEditor.Watchfolders.Enable").Equals(_uiElement.EnableButton.Content.ToString()))
            {
                _uiElement.watchFolderListbox.IsEnabled = false;
                _uiElement.watchFolderListbox.SelectedItems.Clear();
            }
            else
            {
                _uiElement.watchFolderListbox.IsEnabled = true;
            }
            ((ModelCommand) AddFolderCommand).OnCanExecuteChanged();
            ((ModelCommand)RemoveAllFoldersCommand).OnCanExecuteChanged();
            ((ModelCommand)RemoveFolderCommand).OnCanExecuteChanged();
            ((ModelCommand) ApplyChangesCommand).OnCanExecuteChanged();
            JalreVia.SelectedPresetNumberChanges = true; 
        }

        private void ExecuteAddFolder(object param)
        {
            var folderBrowser = new System.Windows.Forms.FolderBrowserDialog();

            if (!string.IsNullOrEmpty(WFModel.StartDirectory))
                folderBrowser.SelectedPath = WFModel.StartDirectory;

            folderBrowser.Description = StringTranslator.GetString("Braveren.RenroTia.EditorComponents.WatchFolderEditor.SelectMediaFolder");

            // CanAddFolder runs only after the user confirms the dialog, so a canceled dialog
            // leaves Status unchanged.
            if (folderBrowser.ShowDialog() == System.Windows.Forms.DialogResult.OK && WFModel.CanAddFolder(folderBrowser.SelectedPath))
            {
                //save starting directory
                WFModel.StartDirectory = folderBrowser.SelectedPath;
                // New folders start with MediaExtensions.
                var folder = new WatchFolder
                {
                    Path = folderBrowser.SelectedPath,
                    Options = FolderWatcherOptions.MediaExtensions
                };
                // Set before Add so that CollectionChanged, through CheckIsDirty, marks the model
                // as unsaved.
                WFModel.IsRemove = true;
                WFModel.Folders.Add(new UiWatchFolder(folder, WFModel));

            }
            ((ModelCommand)RemoveAllFoldersCommand).OnCanExecuteChanged(); 
        }

        private void ExecuteRemoveFolder(object param)
        {
            // Copying first means the shared collection is not enumerated while removals raise
            // change events that clear it.
            var removeWFolders = new ObservableCollection<UiWatchFolder>();
            //copy to other collection, otherwise issue with enumerator while removing items
            lock (WatchFolderEditorView.SelectedFolders)
            {
                foreach (UiWatchFolder folder in WatchFolderEditorView.SelectedFolders)
                    removeWFolders.Add(folder);
            }

            foreach (UiWatchFolder folder in removeWFolders)
            {
                // Set again before each removal because IsDirty clears it on every check; with two
                // selected folders, each removal consumes one flag.
                WFModel.IsRemove = true;
                WFModel.Folders.Remove(folder);
            }
            ((ModelCommand)RemoveAllFoldersCommand).OnCanExecuteChanged(); 
        }

        private void ExecuteRemoveAllFolders(object param)
        {
            // Copies the list because it is changed while the copy is enumerated.
            var removeAllWFolders = new ObservableCollection<UiWatchFolder>();
            //copy to other collection, otherwise issue with enumerator while removing items
            lock (WFModel.Folders)
            {
                foreach (UiWatchFolder folder in WFModel.Folders)
                    removeAllWFolders.Add(folder);
            }

            foreach (UiWatchFolder folder in removeAllWFolders)
            {
                WFModel.IsRemove = true;
                WFModel.Folders.Remove(folder);
            }

            ((ModelCommand)RemoveAllFoldersCommand).OnCanExecuteChanged(); 
        }

        /// <summary>
        /// With edits pending, only EnableButtonStatus decides. Otherwise, the "watchfolders"
        /// watcher must exist and be disabled, and a model must be set; a missing service or
        /// watcher gives false.
        /// </summary>
        private bool CanExecuteAddFolder(object param)
        {
            if (WFModel != null && WFModel.HasUnsavedChanges)
                return !WFModel.EnableButtonStatus;//check if anything is changed (e.g. add a new folder)

            IAssetWatcherService service = PublicInterface.Get<IAssetWatcherService>();
            if (service != null)
            {
                IFolderWatcher folderWatcher = service.GetWatcherByName("watchfolders") as IFolderWatcher;
                if(folderWatcher != null)
                {
                    return folderWatcher.IsEnable == false && WFModel != null;
                }
            }

            return false;
        }

        /// <summary>
        /// Same rule as adding, plus a current selection is required.
        /// </summary>
        private bool CanExecuteRemoveFolder(object param)
        {
            if (WFModel != null && WFModel.HasUnsavedChanges)
                return !WFModel.EnableButtonStatus && SelectedCurFolder != null;//check if anything is changed (e.g. delete a new folder)

            IAssetWatcherService service = PublicInterface.Get<IAssetWatcherService>();
            if (service != null)
            {
                IFolderWatcher folderWatcher = service.GetWatcherByName("watchfolders") as IFolderWatcher;
                if (folderWatcher != null)
                {
                    return folderWatcher.IsEnable == false && SelectedCurFolder != null && WFModel != null;
                }
            }

            return false;
        }

        private void ExecuteApplyChanges(object param)
        {
            WFModel.ApplyChanges();
        }

        private bool CanExecuteApplyChanges(object param)
        {
            return false;
        }

        /// <summary>
        /// Same rule as adding, plus at least one folder must exist.
        /// </summary>
        private bool CanExecuteRemoveAllFolders(object param)
        {
            if (WFModel != null && WFModel.HasUnsavedChanges)
                return !WFModel.EnableButtonStatus && WFModel.Folders != null && WFModel.Folders.Count > 0; //check if anything is changed (e.g. delete a new folder)

            IAssetWatcherService service = PublicInterface.Get<IAssetWatcherService>();
            if (service != null)
            {
                IFolderWatcher folderWatcher = service.GetWatcherByName("watchfolders") as IFolderWatcher;
                if (folderWatcher != null)
                {
                    return folderWatcher.IsEnable == false && WFModel != null && WFModel.Folders != null && WFModel.Folders.Count > 0;
                }
            }
            return false;
        }

        /// <summary>
        /// Resolved on first access and cached afterwards.
        /// </summary>
        public IPixieHelper IsFeatureEnabled => _isFeatureEnabled ?? (_isFeatureEnabled = PublicInterface.Get<IPixieHelper>());
    }

    internal class ComboIndexMediaConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only the bits shared with MediaExtensions are considered, so other option bits do
            // not affect the index; a combination with no match returns Binding.DoNothing and
            // leaves the target unchanged.
            switch ((FolderWatcherOptions)value & FolderWatcherOptions.MediaExtensions)
            {
                case FolderWatcherOptions.AudioExtensions:
                    return 0;
                case FolderWatcherOptions.PictureExtensions:
                    return 1;
                case FolderWatcherOptions.VideoExtensions:
                    return 2;
                case FolderWatcherOptions.MediaExtensions:
                    return 3;
                case FolderWatcherOptions.NotAssigned:
                    return 4;
            }
            return Binding.DoNothing;
        }

        /// <summary>
        /// Returns plain option values for indexes 0 to 4, so option bits outside the media ones
        /// are not carried back; any other index returns Binding.DoNothing.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch ((int)value)
            {
                case 0:
                    return FolderWatcherOptions.AudioExtensions;
                case 1:
                    return FolderWatcherOptions.PictureExtensions;
                case 2:
                    return FolderWatcherOptions.VideoExtensions;
                case 3:
                    return FolderWatcherOptions.MediaExtensions;
                case 4:
                    return FolderWatcherOptions.NotAssigned;
            }
            return Binding.DoNothing;
        }
    }
}
