/*
 * Runs an online message check through a CSmartMessageManager and shows each returned message as a
 * modal dialog. DoSmartMessageCheck stores the request flags in static fields, InitSmartMessages
 * decides whether to check and prepares the manager with build, product ID and pending MTBF data,
 * LoadSmartMessages fetches, and ShowSmartMessages displays. Forced checks run every step on the
 * caller; other checks load on a worker thread and display through the caller's Dispatcher.
 * _bkg_check_active, guarded by _lockobj, stops a new check while a deferred one is pending, and
 * Release clears it. The manager instance lives until Shutdown.
 */
using System;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.IO.Compression;
using Microsoft.Win32;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

using Braveren.Pixie;
using Braveren.SmartMessage;
using MySmartMessage;

namespace Braveren.RenroTia.HelpTools
{
    public class SmartMessageManager
    {
        /// <summary>
        /// Request flags copied from the latest DoSmartMessageCheck call and read by the later
        /// steps, including on the worker thread.
        /// </summary>
        private static bool _force_message_check = false;
        private static bool _show_updates = false;
        private static bool _show_all_offers = false;
        private static bool _show_training_messages = false;

        /// <summary>
        /// Count from the last successful load; ShowSmartMessages iterates up to it.
        /// </summary>
        private static uint _messages_found = 0;

        private static CSmartMessageManager _MyCSmartMessageManager = null;

        /// <summary>
        /// Dispatcher of the thread that started a deferred check; the worker posts the display
        /// step back to it.
        /// </summary>
        private static Dispatcher _UiDispatcher = null;

        private static readonly object _lockobj = new object();
        /// <summary>
        /// True from starting the worker until DoShowSmartMessages calls Release.
        /// </summary>
        private static bool _bkg_check_active = false;

        internal enum SmartMessageResult
        {
            NoCheck = 0,
            NoMessages,
            MessagesProcessed,
            Deferred
        }

        /// <summary>
        /// Returns NoCheck when a deferred check is still pending or the check is skipped,
        /// NoMessages or MessagesProcessed for a forced check, and Deferred once a worker is
        /// started. The calling thread's Dispatcher receives the deferred display step, so that
        /// thread needs a running dispatcher loop.
        /// </summary>
        internal static SmartMessageResult DoSmartMessageCheck(bool force_check,
                                                       bool show_updates,
                                                       bool show_all_offers,
                                                       bool show_training_messages)
        {
            SmartMessageResult result = SmartMessageResult.NoCheck;

            _messages_found = 0;

            lock (_lockobj)
            {
                // NOTE:  I don't have good logic yet to handle multiple competing calls like this, so for
                // now at least let's not allow multiple checks to run at once.
                if (_bkg_check_active)
                {
                    return result;
                }
            }

            _force_message_check = force_check;
            _show_updates = show_updates;
            _show_all_offers = show_all_offers;
            _show_training_messages = show_training_messages;

            if (InitSmartMessages())
            {
                // Forced checks are run synchronously.
                if (_force_message_check)
                {
                    LoadSmartMessages();
                    // MessagesProcessed means at least one dialog was actually displayed, not
                    // merely loaded.
                    result = ShowSmartMessages() > 0 ? SmartMessageResult.MessagesProcessed : SmartMessageResult.NoMessages;
                    // Release clears the busy state but keeps the manager for later checks.
                    Release();
                }
                else
                {
                    lock (_lockobj)
                    {
                        _UiDispatcher = Dispatcher.CurrentDispatcher;
                        Thread workerthread = new Thread(SmartMessageCheckThread);
                        workerthread.Priority = ThreadPriority.Normal;
                        workerthread.Name = "SmartMessageCheckThread";
                        workerthread.IsBackground = true;
                        workerthread.Start();
                        // The busy flag is set while the lock is still held, so a competing call
                        // cannot pass the busy test between Start and this assignment.
                        _bkg_check_active = true;
                        result = SmartMessageResult.Deferred;
                    }
                }
            }
            else
            {
                // A check that is declined or fails to initialize still resets the dispatcher and
                // the busy state.
                Release();
            }

            return result;
        }

        /// <summary>
        /// Loading runs here, off the calling thread; display is queued to the saved Dispatcher,
        /// whose thread owns the main window that becomes the dialogs' owner.
        /// </summary>
        private static void SmartMessageCheckThread()
        {
            LoadSmartMessages();
            _UiDispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart)DoShowSmartMessages);
        }

        /// <summary>
        /// Runs on the dispatcher thread; the Release afterwards lets the next check start.
        /// </summary>
        private static void DoShowSmartMessages()
        {
            ShowSmartMessages();
            Release();
        }

        private static void Release()
        {
            _UiDispatcher = null;

            lock (_lockobj)
            {
                _bkg_check_active = false;
            }
        }

        /// <summary>
        /// Releases the shared manager; the next check creates a new one.
        /// </summary>
        public static void Shutdown()
        {
            if (_MyCSmartMessageManager != null)
            {
                _MyCSmartMessageManager.Release();
                _MyCSmartMessageManager = null;
                ResDebug.wPrintf(ResMaskType.StudioType, ResMaskSubType.ProjectType, "SmartMessageManager::Shutdown\n");
            }
        }

        /// <summary>
        /// Returns true only when a check should run and an Internet connection is available. It
        /// may show at most two message boxes, because the elapsed-time prompt and the online
        /// prompt exclude each other.
        /// </summary>
        private static bool InitSmartMessages()
        {
            bool bInitSuccess = false;
            bool bUserContinueOnCheck = false;
            string szPID = string.Empty;

            // Test the smart message check as configured in the user settings, and if
            // a check should be run, get the PID.
            string caption = StringTranslator.GetString("HelpTool.SmartMessageCaption");
            ISettings yAppSettings = PublicInterface.Get<ISettings>();

            // Automatic checks with AutoUpdateCheck on skip the prompt here and leave the decision
            // to MessageCheckRequired.
            if (!_force_message_check) // attempt to do an automatic check
            {
                // control automatic checks via user selectable setting
                if (!yAppSettings.ReadSettingBool("SmartMessage", "AutoUpdateCheck", true))
                {
                    // if automatic checks are disabled in settings, look to see if we should still
                    // check for updates on an elapsed time basis
                    string LastUpdateCheck = yAppSettings.ReadSettingString("SmartMessage", "LastUpdateCheck", "");
                    DateTime saved;
                    if (!string.IsNullOrEmpty(LastUpdateCheck) && DateTime.TryParse(LastUpdateCheck, out saved))
                    {
                        // we have a previous check time
                        TimeSpan since_last_check = DateTime.Now.Subtract(saved);
                        int days_for_check = yAppSettings.ReadSettingInt("SmartMessage", "UpdateCheckInterval", 30);
                        // Example: a last check 10 days ago with the default interval of 30 skips,
                        // while 45 days ago prompts. An interval of 0 skips whenever a previous
                        // date exists.
                        if (days_for_check == 0 || since_last_check.Days < days_for_check)
                        {
                            return false;
                        }
                    }

                    // last check was too long ago (or never done) so prompt the user
                    string strCheck2 = StringTranslator.GetString("HelpTool.UpdateCheckPrompt");
                    strCheck2 += "\n\n" + StringTranslator.GetString("HelpTool.Internet");
                    MessageBoxResult result = BraverenMessageBox.Show(Application.Current.MainWindow, strCheck2, caption, MessageBoxButton.YesNo);

                    // The date is saved whatever the answer, so a No postpones the next prompt by
                    // a full interval.
                    yAppSettings.WriteSettingString("SmartMessage", "LastUpdateCheck", DateTime.Now.ToShortDateString());

                    if (result == MessageBoxResult.No)
                    {
                        return false;
                    }
                    bUserContinueOnCheck = true; // avoid prompting the user again if we go online to do the check
                }
            }

            // Get the Pixie data here since it will be needed either way (manual or automatic check)
            CPixie pixie = new CPixie();
            pixie.PixieInit();
            pixie.GetProductID(ref szPID);
            pixie.PixieFree();

            // Created once and reused by later checks until Shutdown.
            if (_MyCSmartMessageManager == null)
            {
                _MyCSmartMessageManager = new CSmartMessageManager();
            }
            if (_MyCSmartMessageManager != null)
            {
                string sz_build = "0";
                CPixie.GetBuildNumber(ref sz_build);

                // The dotted build string is parsed so its four parts can be passed separately to
                // Init.
                Version build_version = new Version(sz_build);
                if (ResDebug.Is_wPrintf_User_Level_Active(ResMaskType.StudioType, ResMaskSubType.ProjectType))
                {
                    StringBuilder dbgmsg = new StringBuilder(", ", 50);
                    if (_force_message_check) dbgmsg.Append("force-check, ");
                    if (_show_updates) dbgmsg.Append("update ");
                    if (_show_all_offers) dbgmsg.Append("offers ");
                    if (_show_training_messages) dbgmsg.Append("training");
                    sz_build.Trim();
                    ResDebug.wPrintf(ResMaskType.StudioType, ResMaskSubType.ProjectType, "SmartMessageManager::InitSmartMessages - version " + sz_build + ", PID " + szPID + dbgmsg.ToString() + "\n");
                }

                int nWorkTime; // in number of minutes
                int nCrashCount;
                MTBFTools.GetMTBFData(out nWorkTime, out nCrashCount);
                // Pending MTBF work time is stored in minutes and passed in seconds, e.g. 90
                // minutes becomes 5400.
                if (_MyCSmartMessageManager.Init(1,
                                                 build_version.Major, build_version.Minor, build_version.Build, build_version.Revision,
                                                 60 * nWorkTime, nCrashCount,
                                                 szPID))
                {
                    // Forced and training checks skip the manager's own due test.
                    bInitSuccess = _force_message_check || _show_training_messages || _MyCSmartMessageManager.MessageCheckRequired();
                    if (bInitSuccess)
                    {
                        bool smart_message_online = _MyCSmartMessageManager.InternetOnline();
                        // The online prompt is skipped when the user already agreed in the
                        // elapsed-time prompt above.
                        if (!smart_message_online && !bUserContinueOnCheck)
                        {
                            // if we don't yet have an internet connection then confirm that the user is OK with it...
                            string strCheck;
                            if (_force_message_check)
                            {
                                strCheck = StringTranslator.GetString(_show_all_offers ? "HelpTool.InternetOffers" : "HelpTool.InternetUpdates");
                            }
                            else
                            {
                                strCheck = StringTranslator.GetString("HelpTool.UpdateCheckPrompt");
                            }
                            string strCheck2 = strCheck + "\n\n" + StringTranslator.GetString("HelpTool.Internet");
                            MessageBoxResult result = BraverenMessageBox.Show(Application.Current.MainWindow, strCheck2, caption, MessageBoxButton.OKCancel);
                            if (result != MessageBoxResult.OK)
                            {
                                bInitSuccess = false;
                                ResDebug.wPrintf(ResMaskType.StudioType, ResMaskSubType.ProjectType, "SmartMessageManager::InitSmartMessages - user declined to connect to Internet - no check done\n");
                            }
                        }
                        if (bInitSuccess && !smart_message_online)
                        {
                            // Tries to connect and then re-checks; any failure shows the
                            // NoInternet box and makes the result false.
                            smart_message_online = _MyCSmartMessageManager.GoOnline() &&
                                                   _MyCSmartMessageManager.InternetOnline();
                            if (!smart_message_online)
                            {
                                string strCheck = StringTranslator.GetString("HelpTool.NoInternet");
                                BraverenMessageBox.Show(Application.Current.MainWindow, strCheck, caption, MessageBoxButton.OK);
                                ResDebug.wPrintf(ResMaskType.StudioType, ResMaskSubType.ProjectType, "SmartMessageManager::InitSmartMessages - Internet connection not available - no check done\n");
                            }
                            bInitSuccess = smart_message_online;
                        }
                    }
                    else
                        ResDebug.wPrintf(ResMaskType.StudioType, ResMaskSubType.ProjectType, "SmartMessageManager::InitSmartMessages - message check criteria not met - no check done\n");
                }
            }
            return bInitSuccess;
        }

        /// <summary>
        /// Pending MTBF values are cleared only after a successful load, so a failed load leaves
        /// them to be passed on the next Init.
        /// </summary>
        private static uint LoadSmartMessages()
        {
            _messages_found = 0;

            if (_MyCSmartMessageManager != null)
            {
                if (_MyCSmartMessageManager.LoadMessages(_force_message_check, _show_all_offers, _show_training_messages))
                {
                    _messages_found = (uint)_MyCSmartMessageManager.MessageCount;
                    MTBFTools.MTBFReportDone();
                }
                ResDebug.wPrintf(ResMaskType.StudioType, ResMaskSubType.ProjectType, "SmartMessageManager::LoadSmartMessages - loaded " + _messages_found + " messages \n");
            }

            return _messages_found;
        }

        /// <summary>
        /// Shows each loaded message in order, skipping Update messages unless updates were
        /// requested, and records the user's choice on the manager. A click-through opens the page,
        /// in the browser for updates and in an EstoreWindow otherwise, then stops the loop so
        /// later messages are not shown this time. Returns the number of dialogs that finished
        /// ShowDialog.
        /// </summary>
        private static uint ShowSmartMessages()
        {
            uint nDisplayed = 0;

            if (_MyCSmartMessageManager != null)
            {
                for (int ii = 0; ii < _messages_found; ii++)
                {
                    CSmartMessage current = _MyCSmartMessageManager.get_Message(ii);
                    MessageDisposition disposition = MessageDisposition.Ignore;

                    ResDebug.wPrintf(ResMaskType.StudioType, ResMaskSubType.ProjectType, "SmartMessageManager::ShowSmartMessages: " + current.Type.ToString() + " message \n");
                    ResDebug.wPrintf(ResMaskType.StudioType, ResMaskSubType.ProjectType, "    URL: " + current.MessageURL + " \n");
                    ResDebug.wPrintf(ResMaskType.StudioType, ResMaskSubType.ProjectType, "    Page: " + current.PageURL + " \n");

                    if (_show_updates || current.Type != MessageType.Update)
                    {
                        SmartMessageDialog smart_message = new SmartMessageDialog(current.MessageURL);
                        try
                        {
                            smart_message.Owner = Application.Current.MainWindow;
                            smart_message.ShowDialog();
                            nDisplayed++;
                            // Capture results
                            disposition = smart_message.Disposition;
                            _MyCSmartMessageManager.SetMessageDisposition(ii, smart_message.Disposition);
                            ResDebug.wPrintf(ResMaskType.StudioType, ResMaskSubType.ProjectType, "SmartMessageManager::ShowSmartMessages: user chose to " + smart_message.Disposition.ToString() + " message \n");
                        }
                        catch (Exception)
                        {
                            // A failure while showing closes the dialog and treats the message as
                            // ignored, without setting its disposition on the manager.
                            smart_message.Close();
                            disposition = MessageDisposition.Ignore;
                            ResDebug.wPrintf(ResMaskType.StudioType, ResMaskSubType.ProjectType, "DoSmartMessageCheck: exception occurred during message display - message ignored\n");
                        }

                        if (disposition == MessageDisposition.ClickThrough)
                        {
                            if (current.Type == MessageType.Update)
                            {
                                HelpToolsCommands.OpenLinkInDefaultBrowser(current.PageURL);
                            }
                            else
                            {
                                EstoreWindow estore_wnd = new EstoreWindow(current.PageURL);
                                estore_wnd.ShowDialog();
                            }
                            break;
                        }
                    }
                }
            }

            return nDisplayed;
        }

    }
}
