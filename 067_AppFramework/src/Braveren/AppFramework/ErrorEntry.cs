using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// One reported error, warning or note, and the user's answer to it.
    /// </summary>
    public class ErrorEntry
    {
        public DateTime dtDate;
        public string componentName;
        public ErrorType errorType;
        public string errorText;
        public string caption;
        public ErrorModalOptions errorModal;
        public ErrorModalResponse modalResponse;
    }
}
