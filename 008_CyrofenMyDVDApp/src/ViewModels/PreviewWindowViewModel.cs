/*
 * Holds the path of one media file for the preview dialog. MediaSelectionControlViewModel creates
 * one per preview and sets MediaFile before showing it.
 */
using Cyrofen.MyDVDApp.Interfaces;


namespace Cyrofen.MyDVDApp.ViewModels
{
    public class PreviewWindowViewModel : ViewModelBase
    {
        #region Filed
        private string _MediaFile;
        #endregion

        public PreviewWindowViewModel(IApplicationController appController)
            : base(appController)
        {
        }

        #region Public Property

        /// <summary>
        /// Raises change notification on every set, even when the value is unchanged.
        /// </summary>
        public string MediaFile
        {
            get
            {
                return _MediaFile;
            }

            set
            {
                _MediaFile = value;
                OnPropertyChanged("MediaFile");
            }
        }

        #endregion
    }
}
