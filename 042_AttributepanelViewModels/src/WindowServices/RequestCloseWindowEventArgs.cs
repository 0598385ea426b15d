using System;

namespace Attributepanel.WindowServices
{
    /// <summary>
    /// A dialog's view model asks its window to close, accepted (true) or cancelled (false).
    /// </summary>
    public class RequestCloseWindowEventArgs : EventArgs
    {
        public RequestCloseWindowEventArgs(bool dialogResult)
        {
            DialogResult = dialogResult;
        }

        public bool DialogResult { get; private set; }
    }
}
