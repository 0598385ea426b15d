/*
 * One media clip as a bindable list entry. The constructor reads the clip's file name, full path,
 * media GUID, formatted size and thumbnail once; setting Clip later does not refresh them.
 * Property setters raise PropertyChanged so a bound row updates. The size text comes from
 * GetFileSize, which divides by 1024 and, as a side effect, stores the unit in _sizeExt, which is
 * read right after.
 */
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using System;
using System.ComponentModel;
using Braveren.TaltaNia;
using System.Windows;
using Braveren.TaltaNia.AssetWatcherService;
using Braveren.TaltaNia.AssetDb;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;


namespace TemplateEditor
{
    public class PlaceItem : INotifyPropertyChanged
    {
        #region private field
        private IBaseClip _clip;
        private Guid _guid;
        private string _fileName;
        private string _fileFullName;
        private string _fileSize;
        private bool _isChecked;
        private string _contentType;
        private IImageSource _thumbnailSource;
        /// <summary>
        /// Last image assigned through ThumbnailSource; GetThumbnailSource falls back to it when
        /// the item has no clip.
        /// </summary>
        private IImageSource _externImageSource;
        /// <summary>
        /// In this class the value is only stored and announced: setting a different number raises
        /// a ThumbnailReloadTrigger change notification.
        /// </summary>
        private int _thumbnailReloadTrigger;
        /// <summary>
        /// Unit suffix appended to the size text; it starts as KB and GetFileSize replaces it only
        /// when the number of divisions is 1, 2 or 3.
        /// </summary>
        private string _sizeExt = "KB";
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propname)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propname));
            }
        }
        #endregion

        #region constructor

        public PlaceItem(IBaseClip clip)
        {
            Clip = clip;
            FileName = SequenceHelper.GetClipMediaFilename(Clip);
            _fileFullName = SequenceHelper.GetClipMediaFullFilename(clip);
            _guid = SequenceHelper.GetClipMediaGuid(clip);

            IDbObject dbClip = SequenceHelper.GetClipDbObject(Clip);
            // A record that is not a DbFileRecord gets the plain text "0" with no unit.
            DbFileRecord fileRecord = dbClip.Record as DbFileRecord;
            if (fileRecord != null)
            {
                // The size is passed as a double so large files keep their value, and the loop
                // leaves negative values as they are.
                double fileSizeDouble = GetFileSize((double)fileRecord.FileSize);
                // The unit is read after GetFileSize has run on the line above; for example, 2048
                // divides once to 2.0, giving "2.00MB".
                FileSize = fileSizeDouble.ToString("F2") + _sizeExt;
            }
            else
            {
                FileSize = "0";
            }
            IsChecked = false;
            // Clip is already set at this point, so this returns the clip viewed as an image
            // source rather than the stored fallback.
            ThumbnailSource = GetThumbnailSource(); 
        }

        /// <summary>
        /// 根据给定文件大小判断需要转换的单位
        /// </summary>
        public double GetFileSize(int filesize)
        {
            // Widens the int to double and runs the same loop, so it also updates the unit suffix
            // this item uses.
            return GetFileSize((double)filesize);
        }

        private double GetFileSize(double filesize)
        {
            int i = 0;
            double fileSizes = filesize;
            // Counts divisions until the value is below 1024; for example, 5,242,880 becomes 5120
            // and then 5.0 after two divisions, which sets the unit to GB. With more than three
            // divisions the unit is left unchanged.
            while (fileSizes >= 1024)
            {
                fileSizes = fileSizes / 1024;
                i++;
            }
            switch (i)
            {
                case 1:
                    _sizeExt = "MB";
                    break;
                case 2:
                    _sizeExt = "GB";
                    break;
                case 3:
                    _sizeExt = "TB";
                    break;
            }
            return fileSizes;
        }
        #endregion  

        #region property
        public IBaseClip Clip 
        {
            get
            {
                return _clip;
            }
            set
            {
                if(_clip != value)
                {
                    _clip = value;
                }
            }
        } 

        public Guid Guid
        {
            get 
            {
                return _guid;
            }
        }

        public string FileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                if (_fileName != value)
                {
                    _fileName = value;
                    this.OnPropertyChanged("FileName");
                }
            }
        }

        public string FileSize
        {
            get 
            {
                return _fileSize;
            }
            set
            {
                if(_fileSize != value)
                {
                    _fileSize = value;
                    this.OnPropertyChanged("FileSize");
                }
            }

        }

        /// <summary>
        /// checkbox状态
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                // Raises PropertyChanged on every set, even when the value is unchanged.
                _isChecked = value;
                this.OnPropertyChanged("IsChecked");
            }
        }

        public string ContentType
        {
            get
            {
                return _contentType;
            }
            set
            {
                _contentType = value;
                this.OnPropertyChanged("ContentType");
            }
        }

        public IImageSource ThumbnailSource
        {
            get
            {
                return _thumbnailSource;
            }
            set
            {
                if (_thumbnailSource != value)
                {
                    // The fallback image is overwritten together with the shown one, so
                    // GetThumbnailSource later returns this value for an item with no clip.
                    _externImageSource = value;
                    _thumbnailSource = value;
                    this.OnPropertyChanged("ThumbnailSource");
                }
            }
        }
        public int ThumbnailReloadTrigger
        {
            get
            {
                return _thumbnailReloadTrigger;
            }
            set
            {
                if (_thumbnailReloadTrigger != value)
                {
                    _thumbnailReloadTrigger = value;
                    this.OnPropertyChanged("ThumbnailReloadTrigger");
                }
            }
        }
        #endregion

        #region private method
        private IImageSource GetThumbnailSource()
        {
            //Placeholder是另存模板时创建的图片元素
            if (Clip == null)
            {
                // With no clip this returns the last assigned ThumbnailSource, which is null
                // before any assignment.
                return _externImageSource;
            }
            else
            {
                return Clip.As<IImageSource>();
            }

        }
        #endregion
    }

}
