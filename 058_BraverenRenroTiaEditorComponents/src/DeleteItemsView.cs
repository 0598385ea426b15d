/*
 * Provides the confirmation step for deleting media items or folders, or removing them from the
 * library, on top of a DeleteItemsModel. Setting the model builds the WPF control and makes the
 * model its data context. The control's radio buttons write the model's DeleteFiles flag.
 * ApplyChanges reads that flag, shows the matching confirmation prompts, and lets the model do the
 * work. If the model reports failure, the message goes through the IErrorHandler service instead
 * of the return value.
 */
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia.AssetWatcherService;
using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    using System.Windows;

    class DeleteItemsView : View, IApplyCancel
    {
        public override string ViewName { get { return "DeleteItemsView"; } }
        /// <summary>
        /// Created lazily by UIElement. The Model setter reads UIElement, so the constructor makes
        /// sure this exists before ApplyChanges calls FindResource or Window.GetWindow on it.
        /// </summary>
        private DeleteItemsViewControl _viewControl;
        /// <summary>
        /// Null when the assigned model is not a DeleteItemsModel, because the setter uses an "as"
        /// cast.
        /// </summary>
        private DeleteItemsModel _deleteModel;

        public override FrameworkElement UIElement
        {
            get
            {
                if (_viewControl == null)
                {
                    _viewControl = new DeleteItemsViewControl();
                }

                return _viewControl;
            }
        }

        /// <summary>
        /// Returns false only when the user declines a prompt, after calling the model's
        /// CancelChanges. Every other path returns true, including when the model fails and an
        /// error dialog is shown.
        /// </summary>
        public bool ApplyChanges()
        {
            bool success = false;

            // See if we are deleting folders or a mixed set passed as records
            bool folders = _deleteModel.Folders != null;

            // Stays false when the asset watcher service or the "watchfolders" watcher is missing,
            // or when the watcher is not an IFolderWatcher.
            bool watchedFolderEnabled = false;

            var service = PublicInterface.Get<IAssetWatcherService>();
            if ( service != null )
            {
                IFolderWatcher folderWatcher = service.GetWatcherByName("watchfolders") as IFolderWatcher;
                if ( folderWatcher != null )
                {
                    watchedFolderEnabled = folderWatcher.IsEnable;
                }
            }
         
            // Warns only when removing watched files from the library while the folder watcher is
            // off. OK continues to the normal apply path, and Cancel is the default button.
            if ( _deleteModel.AreSelectedFilesWatched && ! _deleteModel.DeleteFiles && ! watchedFolderEnabled )
            {
                string caption = _viewControl.FindResource("RemoveDialogCaptionString") as string;
                string text = _viewControl.FindResource("DeleteWatchedFileDbEntriesString") as string;

                MessageBoxResult result = BraverenMessageBox.Show(Window.GetWindow(_viewControl), text,
                    caption, MessageBoxButton.OKCancel, MessageBoxResult.Cancel);

                if (result == MessageBoxResult.Cancel)
                {
                    _deleteModel.CancelChanges();
                    return false;
                }                
            }

            // Are we deleting files or removing them from the library
            if (!_deleteModel.DeleteFiles)
            {
                success = _deleteModel.ApplyChanges();
            }
            else
            {
                string caption = _viewControl.FindResource("DeleteDialogCaptionString") as string;
                // The folders flag picks the folder or file wording here and in the error text
                // below.
                string text = (folders) ? _viewControl.FindResource("DeleteFoldersFromDiskString") as string
                                        : _viewControl.FindResource("DeleteFilesFromDiskString") as string;

                // Deleting from disk needs an explicit Yes. No is the default, so dismissing the
                // dialog leads to cancel.
                MessageBoxResult result = BraverenMessageBox.Show(Window.GetWindow(_viewControl), text,
                    caption, MessageBoxButton.YesNo, MessageBoxResult.No);

                if (result == MessageBoxResult.Yes)
                {
                    success = _deleteModel.ApplyChanges();
                    
                }
                else
                {
                    _deleteModel.CancelChanges();
                    return false;                   
                }
            }


            if (!success)
            {
                // The resource text is formatted with the model's NumberOfErrprFiles count as its
                // argument.
                string text = (folders) ? _viewControl.FindResource("DeleteFoldersErrorString") as string
                                        : _viewControl.FindResource("DeleteFilesErrorString") as string;

                string caption = _viewControl.FindResource("DeleteFilesErrorCaptionString") as string;

                var hander = PublicInterface.Get<IErrorHandler>();
                if (hander != null)
                {
                    hander.ReportModalError(Window.GetWindow(_viewControl), 
                                            "library", 
                                            string.Format(text, _deleteModel.NumberOfErrprFiles),
                                            caption);
                }
            }

            return true;
        }

        public bool CancelChanges()
        {
            // noop
            return true;
        }

        /// <summary>
        /// The setter also sets the control's DataContext to the raw value, even when the cast to
        /// DeleteItemsModel fails.
        /// </summary>
        public override IModel Model
        {
            get { return _deleteModel; }
            set
            {
                _deleteModel = value as DeleteItemsModel;
                this.UIElement.DataContext = value;
            }
        }

        public DeleteItemsView(IModel model)
        {
            Model = model;
        }
    }
}
