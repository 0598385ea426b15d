/*
 * View model behind the error handler. It keeps the observable list of reported entries and
 * decides for each report whether to only list it or to show a message box. Both Report overloads
 * create a timestamped ErrorEntry. Log entries are added at once, while modal ones first map
 * options and error type to message-box buttons and icon, show the dialog, and store the
 * translated answer before the entry is added. Additions are marshalled onto the application
 * dispatcher, so the list changes on the UI thread. A crash-helper switch is also stored in
 * settings and passed to a native library.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.InteropServices;

using System.Windows;
using System.Windows.Threading;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.ElromexTools
{
    public class ErrorHandlerMainModel : Model, IApplyCancel
    {        
        private string _CrashHelperText;
        private ObservableCollection<ErrorEntry> _ErrorList = new ObservableCollection<ErrorEntry>();        
        /// <summary>
        /// Cached value. The getter refreshes it from settings whenever a settings service exists,
        /// defaulting to true.
        /// </summary>
        private bool _CrashHelperStatus = true;
        public ErrorHandlerMainModel()
        {   
            _CrashHelperText = StringTranslator.GetString("ElromexTools.ErrorHandling.CrashHelperText");
        }

        public ObservableCollection<ErrorEntry> ErrorList
        {
            get
            {
                return _ErrorList;
            }
        }



        /// <summary>
        /// A component has detected an error. Display information in the viewer's error list.
        /// </summary>
        /// <param name="componentName">Instance name of the component detecting the error.</param>
        /// <param name="errorType">
        ///  Info	    - Application Event, I.e. "Check-in was successful"
        ///	 Warning    - Fairly serious, I.e. "Lost connection with server"
        ///	 Error	    - User expects to be notified, I.e. "Failed to save project"
        /// </param>
        /// <param name="errorText">Description of the error.</param>
        /// <param name="caption">Short description about why this error was triggered.</param>
        public ErrorModalResponse Report(string componentName, ErrorType errorType, string errorText, string caption, ErrorModalOptions errorModal, out ErrorEntry newEntry)
        {
            // Log entries need no window; any other option is shown modally over the application's
            // main window.
            if (errorModal == ErrorModalOptions.Log)
            {
                ErrorEntry entry = CreateLogEntry(componentName, errorType, errorText, caption, errorModal);
                AddToErrorList(entry);
                newEntry = entry;
                return ErrorModalResponse.None;
            }
            return Report(Application.Current.MainWindow, componentName, errorType, errorText, caption, errorModal, out newEntry);
        }

        private static ErrorEntry CreateLogEntry(string componentName, ErrorType errorType, string errorText, string caption, ErrorModalOptions errorModal)
        {
            // dtDate uses local time. The response starts as None and is filled in only after a
            // dialog.
            return new ErrorEntry
            {
                dtDate = DateTime.Now,
                componentName = componentName,
                errorType = errorType,
                errorText = errorText,
                caption = caption,
                errorModal = errorModal,
                modalResponse = ErrorModalResponse.None,
            };
        }

        private void AddToErrorList(ErrorEntry entry)
        {
            // Invoke blocks until the UI thread has added the entry, so the entry is listed when
            // Report returns; a caller already on the UI thread runs the delegate directly.
            Application.Current.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                new DispatcherOperationCallback(
                delegate
                {
                    ErrorList.Add(entry);
                    this.OnPropertyChanged("ErrorList");
                    return null;
                }), null);
        }
        public ErrorModalResponse Report(Window owner, string componentName, ErrorType errorType, string errorText, string caption, ErrorModalOptions errorModal, out ErrorEntry newEntry, ErrorModalResponse defaultResponce = ErrorModalResponse.None)
        {
            ErrorEntry entry = CreateLogEntry(componentName, errorType, errorText, caption, errorModal);
            newEntry = entry;
            // Either the Log option or the Log type suppresses the dialog, so a Log-type entry is
            // never shown even when a modal option is given.
            if (entry.errorModal == ErrorModalOptions.Log || errorType == ErrorType.Log)
            {
                AddToErrorList(entry);
                return ErrorModalResponse.None;
            }

            // These defaults apply to any option or type not listed below: a single OK button and
            // no icon.
            MessageBoxButton button = MessageBoxButton.OK;
            MessageBoxImage icon = MessageBoxImage.None;
            switch (entry.errorModal)
            {
                case ErrorModalOptions.Ok:
                    button = MessageBoxButton.OK;
                    break;
                case ErrorModalOptions.OkCancel:
                    button = MessageBoxButton.OKCancel;
                    break;
                case ErrorModalOptions.YesNo:
                    button = MessageBoxButton.YesNo;
                    break;
                case ErrorModalOptions.YesNoCancel:
                    button = MessageBoxButton.YesNoCancel;
                    break;
            }
            switch (entry.errorType)
            {
                case ErrorType.Info:
                    icon = MessageBoxImage.Asterisk;
                    break;
                case ErrorType.Warning:
                    icon = MessageBoxImage.Exclamation;
                    break;
                case ErrorType.Error:
                    icon = MessageBoxImage.Error;
                    break;

            }
            // The caller's default response picks the default button. For example,
            // ErrorModalResponse.Yes becomes MessageBoxResult.Yes, and None becomes
            // MessageBoxResult.None.
            MessageBoxResult defaultResult = ConvertResponce2Result(defaultResponce);
            MessageBoxResult result = BraverenMessageBox.Show(owner, entry.errorText, caption, button, icon, defaultResult);
            // The entry is added only after the user answers, so it carries the translated
            // response.
            entry.modalResponse = ConvertResult2Responce(result);
            AddToErrorList(entry);
            return entry.modalResponse;
        }

        /// <summary>
        /// Maps the four shared answers one to one; any other value becomes MessageBoxResult.None.
        /// </summary>
        private static MessageBoxResult ConvertResponce2Result(ErrorModalResponse responce)
        {
            MessageBoxResult boxResult = MessageBoxResult.None;
            switch (responce)
            {
                case ErrorModalResponse.Ok:
                    boxResult = MessageBoxResult.OK;
                    break;
                case ErrorModalResponse.Cancel:
                    boxResult = MessageBoxResult.Cancel;
                    break;
                case ErrorModalResponse.Yes:
                    boxResult = MessageBoxResult.Yes;
                    break;
                case ErrorModalResponse.No:
                    boxResult = MessageBoxResult.No;
                    break;
            }
            return boxResult;
        }

        /// <summary>
        /// Inverse of ConvertResponce2Result; any result not listed becomes
        /// ErrorModalResponse.None.
        /// </summary>
        private static ErrorModalResponse ConvertResult2Responce(MessageBoxResult boxResult)
        {
            ErrorModalResponse responce = ErrorModalResponse.None;
            switch (boxResult)
            {
                case MessageBoxResult.OK:
                    responce = ErrorModalResponse.Ok;
                    break;
                case MessageBoxResult.Cancel:
                    responce = ErrorModalResponse.Cancel;
                    break;
                case MessageBoxResult.Yes:
                    responce = ErrorModalResponse.Yes;
                    break;
                case MessageBoxResult.No:
                    responce = ErrorModalResponse.No;
                    break;
            }
            return responce;         
        }

        /// <summary>
        /// Native entry points in CrashHelper.dll, called only by the CrashHelperStatus setter. If
        /// the DLL cannot be loaded when the setting changes, the call throws DllNotFoundException.
        /// </summary>
        [DllImport("CrashHelper.dll", CharSet = CharSet.Unicode)]
        public static extern void EnableCrashHelper();

        [DllImport("CrashHelper.dll", CharSet = CharSet.Unicode)]
        public static extern void DisableCrashHelper();

        public string CrashHelperText { get { return _CrashHelperText; } }

        public bool CrashHelperStatus
        {
            get
            {
                // Reads settings on every get, so a value changed elsewhere in settings is seen
                // here.
                ISettings settings = PublicInterface.Get(typeof(ISettings)) as ISettings;
                if (settings != null)
                    _CrashHelperStatus = settings.ReadSettingBool("ErrorHandler", "CrashHelperStatus", true);

                return _CrashHelperStatus;
            }
            set
            {  
                // When the value is unchanged or no settings service exists, nothing is stored and
                // the native library is not called; in the second case the cached value also stays
                // as it was.
                if (_CrashHelperStatus != value)
                {
                    ISettings settings = PublicInterface.Get(typeof(ISettings)) as ISettings;
                    if (settings != null)
                    {
                        _CrashHelperStatus = value;           
                        settings.WriteSettingBool("ErrorHandler", "CrashHelperStatus", _CrashHelperStatus);
                        if (_CrashHelperStatus)
                            EnableCrashHelper();
                        else
                            DisableCrashHelper();
                    }
                }
            }
        }

        /// <summary>
        /// The setter applies changes immediately, so there is nothing to apply or roll back and
        /// both methods return true.
        /// </summary>
        public bool ApplyChanges()
        {
            return true;
        }

        public bool CancelChanges()
        {
            return true;
        }

        public enum Error
        {
            Ok = 0,
        }
    }
}
