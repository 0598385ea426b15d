/*
 * Backs the relink control by mirroring the children of the browsed folder as ShellItemViewModel
 * entries, each flagged against the missing media model, and by exposing Relink and Skip commands
 * that act on the model's current missing item. Updates flow both ways. Folder collection events
 * change the list, and the model's MissingMediaChanged event refreshes every entry's flag, the
 * displayed missing path and whether Relink can run. When no current missing item remains after a
 * command, the close callback ends the dialog with true.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Braveren.AppFramework.WPF;
using Braveren.AppFramework.WPF.Shell;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// ViewModel for RelinkMissingMediaControl
    /// </summary>
    class RelinkMissingMediaViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// This item will be raised when property changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private readonly RelinkMissingMediaModel _model;
        /// <summary>
        /// Called with the dialog outcome; the view supplies a method that sets the hosting
        /// window's DialogResult.
        /// </summary>
        private readonly Action<bool> _closeWindowAction;

        /// <summary>
        /// Created once and then cleared and refilled in place, so bindings to ItemsCollection keep
        /// the same instance.
        /// </summary>
        private ObservableCollection<ShellItemViewModel> _itemsCollection = new ObservableCollection<ShellItemViewModel>();

        private ShellItemViewModel _selectedFile;
        private ModelCommand _relinkCommand;
        private ModelCommand _skipCommand;
        private ShellFolder _selectedFolder;

        /// <summary>
        /// Initializes a new instance of the <see cref="RelinkMissingMediaViewModel"/> class.
        /// </summary>
        /// <param name="model">Model owner</param>
        /// <param name="closeWindowAction">Address to method for closing window action</param>
        public RelinkMissingMediaViewModel(RelinkMissingMediaModel model, Action<bool> closeWindowAction)
        {
            _model = model;
            _closeWindowAction = closeWindowAction;

            _relinkCommand = new ModelCommand(RelinkCommandExecute, RelinkCommandCanExecute);
            // Skipping is always allowed, even with no file selected.
            _skipCommand = new ModelCommand(
                SkipCommandExecute,
                (obj) =>
                {
                    return true;
                });

            // Keeps the list flags, the missing path and Relink availability in step with the
            // model as items are relinked or skipped.
            _model.MissingMediaChanged += OnMissingMediaChanged;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the selected shell item
        /// </summary>
        public ShellItemViewModel SelectedFile
        {
            get
            {
                return _selectedFile;
            }

            set
            {
                if (_selectedFile == value)
                {
                    return;
                }

                _selectedFile = value;
                OnPropertyChanged("SelectedFile");
                // Relink availability depends on the selection, so the command re-queries
                // CanExecute whenever the selection changes.
                _relinkCommand.OnCanExecuteChanged();
            }
        }

        /// <summary>
        /// Gets the missed media path for displaying in UI
        /// </summary>
        public string MissedMediaPath
        {
            get
            {
                return _model.CurrentMissingMedia;
            }
        }

        /// <summary>
        /// Gets the relink command
        /// </summary>
        public System.Windows.Input.ICommand RelinkCommand
        {
            get
            {
                return _relinkCommand;
            }
        }

        /// <summary>
        /// Gets the skip command
        /// </summary>
        public System.Windows.Input.ICommand SkipCommand
        {
            get
            {
                return _skipCommand;
            }
        }

        /// <summary>
        /// Gets the model instance.
        /// </summary>
        public RelinkMissingMediaModel Model
        {
            get
            {
                return _model;
            }
        }
        #endregion

        /// <summary>
        /// Gets or sets the selected folder.
        /// </summary>
        public ShellFolder SelectedFolder
        {
            get
            {
                return _selectedFolder;
            }

            set
            {
                if (_selectedFolder == value)
                {
                    return;
                }

                // Detaching from the old folder first stops its later changes from being added to
                // the list built for the new folder.
                UnsibscribeItemsCollection();
                _selectedFolder = value;
                UpdateItemsCollection();
            }
        }

        /// <summary>
        /// Gets the items collection.
        /// </summary>
        /// <value>
        /// The collection of items.
        /// </value>
        public ObservableCollection<ShellItemViewModel> ItemsCollection
        {
            get
            {
                return _itemsCollection;
            }
        }

        #region Helper methods
        /// <summary>
        /// Update items collection
        /// </summary>
        private void UpdateItemsCollection()
        {
            // Clearing before the null check means that choosing no folder leaves an empty list.
            _itemsCollection.Clear();

            if (SelectedFolder == null)
            {
                return;
            }

            foreach (var item in SelectedFolder.ChildItems)
            {
                var viewItem = new ShellItemViewModel(item);
                viewItem.UpdateIsMissingContent(_model);
                _itemsCollection.Add(viewItem);
            }

            // From here on, additions arrive through OnSourceCollectionChanged. Callers detach
            // first, as SelectedFolder does, so the handler is attached only once.
            SelectedFolder.ChildItems.CollectionChanged += OnSourceCollectionChanged;
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removals, replacements, moves and resets rebuild the list from the folder's
            // current children.
            if (e.Action != NotifyCollectionChangedAction.Add)
            {
                UnsibscribeItemsCollection();
                UpdateItemsCollection();
                return;
            }
            // New children are appended at the end whatever their index in the source, and each is
            // flagged against the model like the initial items.
            foreach (ShellItem item in e.NewItems)
            {
                var viewItem = new ShellItemViewModel(item);
                viewItem.UpdateIsMissingContent(_model);
                _itemsCollection.Add(viewItem);
            }
        }

        /// <summary>
        /// Unsiscribe a handler from currently selected folder's children collection change event
        /// </summary>
        private void UnsibscribeItemsCollection()
        {
            if (SelectedFolder != null)
            {
                SelectedFolder.ChildItems.CollectionChanged -= OnSourceCollectionChanged;
            }
        }

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        private void OnMissingMediaChanged(object sender, EventArgs e)
        {
            foreach (var item in ItemsCollection)
            {
                // One relink can clear several entries at once, because the model also relinks
                // matching files in the same folder, so every entry is rechecked.
                item.UpdateIsMissingContent(_model);
            }

            OnPropertyChanged("MissedMediaPath");
            _relinkCommand.OnCanExecuteChanged();
        }

        private bool RelinkCommandCanExecute(object parameter)
        {
            // Enabled only when an item is selected and its IsMissingContent flag is set.
            return _selectedFile != null && _selectedFile.IsMissingContent;
        }

        private void RelinkCommandExecute(object parameter)
        {
            // RelinkCurrentMedia returns false and changes nothing when the extension differs from
            // that of the current missing file. In that case a current item remains and the dialog
            // stays open.
            Model.RelinkCurrentMedia(_selectedFile.Path);
            // CurrentMissingMedia is null when the queue is empty or when its first record is not
            // a DbFileRecord, and either case ends the dialog with true.
            if (Model.CurrentMissingMedia == null)
            {
                _closeWindowAction(true);
            }
        }

        private void SkipCommandExecute(object parameter)
        {
            // Drops the current item without relinking it; when nothing is left, the dialog closes
            // with true, as it does after a relink.
            Model.SkipCurrentMissingMedia();
            if (Model.CurrentMissingMedia == null)
            {
                _closeWindowAction(true);
            }
        }
        #endregion
    }
}
