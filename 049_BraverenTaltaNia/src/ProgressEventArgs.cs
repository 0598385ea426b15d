using System;

namespace Braveren.TaltaNia
{
    // Contains parameters for the ProgressEvent event handler delegate.
    public class ProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Set only by the constructor, so handlers can read progress but change only Cancel. The
        /// value is stored as given, and nothing here limits it to 0 to 100.
        /// </summary>
        private int _progress;

        // Constructs a new ProgressEventArgs and sets its value.
        public ProgressEventArgs(int value)
        {
            _progress = value;
        }

        // Returns the progress percentage.
        public int Progress
        {
            get { return _progress; }
        }

        // Returns or sets whether to continue or cancel an export.
        public bool Cancel { get; set; }
    }
}
