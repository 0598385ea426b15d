/*
 * Singleton front end for error reporting. Each public method calls the shared
 * ErrorHandlerMainModel, which either lists the entry or shows a message box, and then raises
 * ErrorEntryAdded with the resulting entry. The modal overloads funnel into the six-parameter
 * ReportModalError. Warnings, info and log messages go through the private Report, which uses the
 * Log option so no dialog appears.
 */
using System;
using System.Windows.Threading;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.ElromexTools
{
    public sealed class ErrorHandler : IErrorHandler
    {
        ErrorHandlerMainModel _model = new ErrorHandlerMainModel();

        public ErrorHandlerMainModel Model
        {
            get { return _model; }
        }

        /// <summary>
        /// Private, so the static _instance built once at type initialisation is the only object.
        /// </summary>
        ErrorHandler()
        {
        }

        public string Description
        {
            get
            {
                return "Error Handler";
            }
        }

        public ErrorModalResponse ReportModalError(Object ownerWindow, String category, String errorText, String caption, ErrorModalOptions errorModalOptions,
            ErrorModalResponse defaultResponce = ErrorModalResponse.None)
        {
            ErrorEntry entry;
            // An owner that is not a WPF Window is passed as null. The event fires only after any
            // dialog has closed, so listeners see the user's response in the entry.
            ErrorModalResponse modalResponce = Model.Report(ownerWindow as System.Windows.Window, category, ErrorType.Error, errorText,
                caption, errorModalOptions, out entry, defaultResponce);
            
            if (ErrorEntryAdded != null)
            {
                ErrorEntryAdded(this, new ErrorHandlerEventArgs(entry));
            }
            return modalResponce;
        }

        public ErrorModalResponse ReportModalError(Object ownerWindow, String category, String errorText, String caption, ErrorModalOptions errorModalOptions)
        {
            return ReportModalError(ownerWindow, category, errorText, caption, errorModalOptions, ErrorModalResponse.None);
        }
        public void ReportModalError(Object ownerWindow, String category, String errorText, String caption)
        {
            // Shows a single OK button with OK as the default answer and discards the response.
            ReportModalError(ownerWindow, category, errorText, caption, ErrorModalOptions.Ok, ErrorModalResponse.Ok);
        }

        public void ReportWarning(string category, String errorText, String caption)
        {
            Report(category, ErrorType.Warning, errorText, caption);
        }

        public void ReportInfo(string category, String errorText, String caption)
        {
            Report(category, ErrorType.Info, errorText, caption);
        }

        public void LogInfo(string category, String errorText)
        {
            Report(category, ErrorType.Log, errorText, "");
        }

        private void Report(string category, ErrorType errorType, String errorText, String caption)
        {
            ErrorEntry entry;
            // Passing ErrorModalOptions.Log makes the model list the entry without a dialog, so
            // the returned response is always None and is ignored.
            ErrorModalResponse modalResponce = Model.Report(null, category, errorType, errorText,
                caption, ErrorModalOptions.Log, out entry);

            if (ErrorEntryAdded != null)
            {
                ErrorEntryAdded(this, new ErrorHandlerEventArgs(entry));
            }
        }

        public event EventHandler<ErrorHandlerEventArgs> ErrorEntryAdded;
        private static readonly ErrorHandler _instance = new ErrorHandler();

        public static ErrorHandler Instance
        {
            get
            {
                return _instance;
            }
        }
    }
}
