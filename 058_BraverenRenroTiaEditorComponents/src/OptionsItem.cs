/*
 * Bindable entries for a view options menu. OptionsItem holds a caption and an icon geometry and
 * raises PropertyChanged only when one actually changes. ThumbnailItem ties one ThumbnailOptions
 * flag of the library model to IsChecked, and raises IsChecked again when the model reports a
 * ThumbnailOptions change.
 */
using System.ComponentModel;
using System.Windows.Media;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    public abstract class OptionsItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public string Caption
        {
            get { return _caption; }
            set
            {
                if (_caption != value)
                {
                    _caption = value;
                    OnPropertyChanged("Caption");
                }
            }
        }

        public Geometry IconPath
        {
            get { return _iconPath; }
            set
            {
                if (_iconPath != value)
                {
                    _iconPath = value;
                    OnPropertyChanged("IconPath");
                }
            }
        }

        /// <summary>
        /// Defaults keep the bound values non-null until a subclass assigns them.
        /// </summary>
        protected string _caption = string.Empty;
        protected Geometry _iconPath = System.Windows.Media.Geometry.Empty;

        /// <summary>
        /// Set by subclasses; ThumbnailItem reads and writes its ThumbnailOptions.
        /// </summary>
        protected IMediaLibraryModel _libModel;

    }

    public class ThumbnailItem : OptionsItem
    {
        /// <summary>
        /// libModel must not be null, because the constructor subscribes to its PropertyChanged.
        /// </summary>
        public ThumbnailItem(ThumbnailOptions option, string caption, IMediaLibraryModel libModel, Geometry iconPath)
        {
            _caption = caption;
            _option = option;
            _libModel = libModel;
            _libModel.PropertyChanged += LibModel_PropertyChanged;
            _iconPath = iconPath;
        }

        protected ThumbnailOptions _option = 0;

        private void LibModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            // A change to the model's flags may affect any item's state, so each item re-announces
            // IsChecked.
            if (e.PropertyName == "ThumbnailOptions")
            {
                OnPropertyChanged("IsChecked");
            }
        }

        public bool IsChecked
        {
            get
            {
                // Tests this item's bit, e.g. options 0b0101 with option 0b0100 gives true.
                return (_libModel.ThumbnailOptions & _option) != 0;
            }

            set
            {
                // XOR flips this item's bit whatever value is assigned, e.g. 0b0101 becomes
                // 0b0001.
                _libModel.ThumbnailOptions = _libModel.ThumbnailOptions ^ _option;
                OnPropertyChanged("IsChecked");
            }
        }
    }

}
