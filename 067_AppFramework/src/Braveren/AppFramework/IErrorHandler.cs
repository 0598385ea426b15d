using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// Shows and logs the errors, warnings and notes of the program's parts.
    /// </summary>
    public interface IErrorHandler : IPublicInterface
    {
        /// <summary>
        /// Shows the error over the owner window and returns the user's answer; defaultResponce
        /// is the answer preselected.
        /// </summary>
        ErrorModalResponse ReportModalError(object ownerWindow, string category, string errorText, string caption,
            ErrorModalOptions errorModalOptions, ErrorModalResponse defaultResponce = ErrorModalResponse.None);

        ErrorModalResponse ReportModalError(object ownerWindow, string category, string errorText, string caption, ErrorModalOptions errorModalOptions);

        /// <summary>Shows the error with only OK to answer.</summary>
        void ReportModalError(object ownerWindow, string category, string errorText, string caption);

        void ReportWarning(string category, string errorText, string caption);

        void ReportInfo(string category, string errorText, string caption);

        /// <summary>Only records the text, showing nothing.</summary>
        void LogInfo(string category, string errorText);

        /// <summary>Raised for every error, warning or note reported.</summary>
        event EventHandler<ErrorHandlerEventArgs> ErrorEntryAdded;
    }
}
