/*
 * Bindable holder for an upload message and a percentage. Setters raise a change only when the
 * value differs, and they raise it through the dispatcher captured at construction, so they can be
 * called from worker threads.
 */
using System;
using System.ComponentModel;
using System.Windows.Threading;

namespace Braveren.RenroTia.EditorComponents.Export.FileUpload
{
    /// <summary>
    /// Extremly simple model for the Multi File upload progress
    /// </summary>
    public class UploadProgressModel : INotifyPropertyChanged
    {
        private Dispatcher myDispatcher;
        private string uploadMessage = string.Empty;
        private int uploadProgress = 0;

        public UploadProgressModel()
        {
            myDispatcher = Dispatcher.CurrentDispatcher;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Both setters call this without a name, and WPF reads an empty property name as a change
        /// of all properties.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        public string UploadMessage
        {
            get
            {
                return uploadMessage;
            }
            set
            {
                if (value != uploadMessage)
                {
                    uploadMessage = value;
                    // Invoke waits until the UI thread has run the handler, so the setting thread
                    // blocks for that time.
                    myDispatcher.Invoke(() => { NotifyPropertyChanged(); });
                }
            }
        }
        public int UploadProgress
        {
            get
            {
                return uploadProgress;
            }
            set
            {
                if (value != uploadProgress)
                {
                    uploadProgress = value;
                    myDispatcher.Invoke(() => { NotifyPropertyChanged(); });
                }
            }
        }
    }
}
