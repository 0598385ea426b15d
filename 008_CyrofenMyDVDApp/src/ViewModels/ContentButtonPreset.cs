/*
 * Holds one button preset for a selectable list: a display name, normal and highlight image paths,
 * an XML path and a button type, plus a thumbnail and a selection flag that bindings can observe.
 * The constructor assigns the properties and then builds the thumbnail from the normal image path,
 * so that path has to be set first. Only DisplayName, Thumbnail and IsSelected raise
 * PropertyChanged; the path and type setters just store the new value.
 */
using Cyrofen.MyDVDApp.Interfaces;
using Cyrofen.MyDVDApp.Utility;
using Cyrofen.MyDVDApp.Utility.General;
using DSProjectData;
using System.Windows.Media;
using System.ComponentModel;
using System;
using System.Windows.Resources;
using System.Windows;
using Cyrofen.MyDVDApp.Models.DVDProject;
using Cyrofen.MyDVDApp.Commands;

namespace Cyrofen.MyDVDApp.ViewModels
{
    public class ContentButtonPreset : INotifyPropertyChanged
    {
        bool _isTitleButton = false;
        string _displayName = string.Empty;
        string _filePath = string.Empty;
        string _filePathHighlight = string.Empty;
        string _xmlFilePath = string.Empty;

        private ImageSource _thumbnail = null;
        private bool _isSelected = false;
        ButtonTypes _buttonType = ButtonTypes.BTN_TYPE_EMPTY;

        System.Drawing.Bitmap _bitmap = null;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name and does nothing when nobody has subscribed.
        /// The name must match a property name exactly for a binding to refresh.
        /// </summary>
        protected void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        /// <summary>
        /// FilePath is assigned before SetThumbnail runs, because SetThumbnail is passed the
        /// _filePath field and would otherwise see an empty string.
        /// </summary>
        public ContentButtonPreset(string name, string path, string pathHL, DSProjectData.ButtonTypes type)
        {
            DisplayName = name;
            FilePath = path;
            FilePathHighlight = pathHL;
            ButtonType = type;
            SetThumbnail(_filePath);
        }

        public bool IsTitleButton { get => _isTitleButton; }
        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                if (_displayName != value)
                {
                    _displayName = value;
                    OnPropertyChanged("DisplayName");
                }
            }
        }
        /// <summary>
        /// Stored without a change notification, so the thumbnail built in the constructor is not
        /// rebuilt when this changes later.
        /// </summary>
        public string FilePath
        {
            get { return _filePath; }
            set
            {
                if (_filePath != value)
                {
                    _filePath = value;
                }
            }
        }
        public string FilePathHighlight
        {
            get { return _filePathHighlight; }
            set
            {
                if (_filePathHighlight != value)
                {
                    _filePathHighlight = value;
                }
            }
        }

        public string XmlFilePath
        {
            get { return _xmlFilePath; }
            set
            {
                if (_xmlFilePath != value)
                {
                    _xmlFilePath = value;
                }
            }
        }

        public ImageSource Thumbnail
        {
            get { return _thumbnail; }
            set
            {
                if (_thumbnail != value)
                {
                    _thumbnail = value;
                    OnPropertyChanged("Thumbnail");
                }
            }
        }


        /// <summary>
        /// Only a real change raises the notification, so assigning the same value twice sends a
        /// single event.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        public ButtonTypes ButtonType
        {
            set
            {
                if (_buttonType != value)
                {
                    _buttonType = value;
                }
            }
            get { return _buttonType; }
        }

        public System.Drawing.Bitmap Bitmap
        {
            get { return _bitmap; }
        }

        /// <summary>
        /// Turns the path into an absolute file URI and lets ImageSourceConverter load it. A
        /// relative, empty or unreadable path throws, the exception is swallowed, and Thumbnail
        /// keeps its previous value, which is null when called from the constructor.
        /// </summary>
        void SetThumbnail(string filePath)
        {
            try
            {
                //thumbnail
                Thumbnail = new ImageSourceConverter().ConvertFromString(new Uri(filePath, UriKind.Absolute).AbsoluteUri) as ImageSource;
            }
            catch (Exception)
            {

            }
        }
    }
}
