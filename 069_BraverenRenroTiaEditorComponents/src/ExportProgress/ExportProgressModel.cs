using System;
using System.Windows.Threading;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.LocalizationTools;
using Braveren.RenroTia.EditorComponents.Export.Tools;

namespace Braveren.RenroTia.EditorComponents.Export.ExportProgress
{
    /// <summary>
    /// This class implements the export progress model.
    /// </summary>
    public partial class ExportProgressModel : Model, IExportProgressModel
    {
        #region Properties
        /// <summary>
        /// Gets or sets the progress status.
        /// </summary>
        public String ProgressStatus
        {
            get { return _progressStatus; }
            set 
            {
                
                // Change notifications are raised only on a real change, so repeated updates with
                // the same text cause no rebinding.
                if (value != _progressStatus) 
                {
                    _progressStatus = value;
                    OnPropertyChanged("ProgressStatus");
                }
            }
        }

        /// <summary>
        /// Gets or sets the progress value.
        /// </summary>
        public Double ProgressValue
        {
            get { return _progressValue; }
            set 
            {
                if (value != _progressValue) 
                {
                    _progressValue = value;
                    OnPropertyChanged("ProgressValue");
                }
            }
        }

        /// <summary>
        /// Gets or sets the bitmap data.
        /// </summary>
        public BitmapData BitmapData
        {
            get { return _bitmapData; }
            set
            {
                // This is a reference comparison: passing the same BitmapData object again raises
                // no notification.
                if (_bitmapData != value)
                {
                    _bitmapData = value;
                    OnPropertyChanged("BitmapData");
                }
            }
        }

        /// <summary>
        /// Gets the link to the uploaded file
        /// </summary>
        public String LinkToUploadedFile
        {
            // Holds the last link reported by the exporter, or an empty string when none has been
            // reported.
            get { return _linkToUploadedFile; }
        }
        
        #endregion
    }
}
