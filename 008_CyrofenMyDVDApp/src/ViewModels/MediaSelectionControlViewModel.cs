/*
 * Backs a media selection panel. It exposes the selected file path, a count text, the visibility
 * of an information panel background, and a command that previews the selected file.
 * PreviewMediaCommand runs the parameterless PreviewMedia, which passes SelectedMediaFile to the
 * public overload. That overload can also be called directly with any path.
 */
using System.Windows;
using System.Windows.Input;
using Cyrofen.MyDVDApp.Commands;
using Cyrofen.MyDVDApp.Interfaces;

namespace Cyrofen.MyDVDApp.ViewModels
{
    public class MediaSelectionControlViewModel : ViewModelBase
    {
        #region Private Field

        private string _SelectedFileCountString;
        private Visibility _ShowInformationPanelBackGround;
        private Cyrofen.MyDVDApp.Commands.DelegateCommand _PreviewMediaCommand;
        #endregion

        #region Public Property

        /// <summary>
        /// Plain auto-property with no change notification; it must be set before the preview
        /// command runs.
        /// </summary>
        public string SelectedMediaFile{ get;  set; }

        public string SelectedFileCountString
        {
            get
            {
                return _SelectedFileCountString;
            }
            set
            {
                SetProperty<string>(ref _SelectedFileCountString, value, "SelectedFileCountString");
            }
        }

        public Visibility ShowInformationPanelBackGround
        {
            get
            {
                return _ShowInformationPanelBackGround;
            }
            set
            {
                SetProperty<Visibility>(ref _ShowInformationPanelBackGround, value, "ShowInformationPanelBackGround");
            }
        }

        /// <summary>
        /// Created on first read and reused afterwards.
        /// </summary>
        public ICommand PreviewMediaCommand
        {
            get
            {
                if (_PreviewMediaCommand == null)
                {
                    _PreviewMediaCommand = new DelegateCommand(PreviewMedia);
                }

                return _PreviewMediaCommand;
            }
        }

        #endregion

        public MediaSelectionControlViewModel(IApplicationController appController)
            : base(appController)
        {
            // The information panel background starts out shown.
            _ShowInformationPanelBackGround = Visibility.Visible;
        }

        private void PreviewMedia()
        {
            PreviewMedia(SelectedMediaFile);
        }

        #region Public methods

        /// <summary>
        /// Launch the Preview Window
        /// </summary>
        /// <param name="previewFile"></param>
        public void PreviewMedia( string previewFile)
        {

            // Returns silently for a null, empty or missing file, so no dialog opens. Otherwise
            // each call creates a new preview view model and shows it as the modal dialog keyed
            // "PreviewMedia".
            if (string.IsNullOrEmpty(previewFile))
            {
                return;
            }
            if (!System.IO.File.Exists(previewFile))
            {
                return;
            }
            PreviewWindowViewModel previewWindow = new PreviewWindowViewModel(_AppController);
            previewWindow.MediaFile = previewFile;
            _AppController.WindowService.ShowDialog("PreviewMedia", previewWindow);
        }

        #endregion
    }
}
