/*
 * Holds the Help menu's commands, each created once when the class is first used, so the
 * properties always hand out the same instances. Each command runs a single action and ignores its
 * parameter: showing a dialog, asking the licence handler, opening a link, or starting a message
 * check. Links open in a browser process that is tracked in one static field. Opening a new link
 * first closes the one opened before, so at most one such process is tracked at a time.
 */
namespace Braveren.RenroTia.HelpTools
{
    using System.Diagnostics;
    using Braveren.AboutBox;
    using Braveren.AppFramework;
    using Braveren.AppFramework.WPF;
    using Braveren.PassportBox;
    using Braveren.RenroTia.ElromexTools;
    using Braveren.RenroTia.EStoreTools;

    /// <summary>
    /// The commands of the Help menu. HelpViewCommands.xaml names them "HelpTools.&lt;property&gt;";
    /// the registration binds each name to the property of that name.
    /// </summary>
    public static class HelpToolsCommands
    {
        /// <summary>
        /// The Exec handlers are static methods, so these static initializers can refer to them
        /// directly.
        /// </summary>
        private static ModelCommand _showAboutCmd = new ModelCommand(ShowAboutExec);
        private static ModelCommand _showPassportCmd = new ModelCommand(ShowPassportExec);
        private static ModelCommand _showTrialToPlusCmd = new ModelCommand(ShowTrialToPlusExec);
        private static ModelCommand _showOnlineTrainingCmd = new ModelCommand(ShowOnlineTrainingExec);
        private static ModelCommand _autoSmartMessageCheckCmd = new ModelCommand(AutoSmartMessageCheckExec);

        /// <summary>
        /// The browser started for a help page, closed again when the tools shut down.
        /// </summary>
        private static Process _externalHelpViewer;

        public static ModelCommand ShowAbout
        {
            get { return _showAboutCmd; }
        }

        public static ModelCommand ShowPassport
        {
            get { return _showPassportCmd; }
        }

        public static ModelCommand ShowTrialToPlus
        {
            get { return _showTrialToPlusCmd; }
        }

        public static ModelCommand ShowOnlineTraining
        {
            get { return _showOnlineTrainingCmd; }
        }

        public static ModelCommand AutoSmartMessageCheck
        {
            get { return _autoSmartMessageCheckCmd; }
        }

        private static void ShowAboutExec(object param)
        {
            About dialog = new About();
            // With no IPixieHandler registered, the dialog still opens, with whatever Build and
            // ProductName it starts with.
            IPixieHandler pixie = PublicInterface.Get<IPixieHandler>();
            if (pixie != null)
            {
                dialog.Build = pixie.GetBuildNumber().ToString();
                dialog.ProductName = pixie.SKUName;
            }
            // Modal: the command returns only after the dialog is closed.
            dialog.ShowDialog();
        }

        private static void ShowPassportExec(object param)
        {
            Passport dialog = new Passport();
            // The serial number is read anew each time the dialog opens.
            dialog.SerialNumber = JalreVia.GetSerialNumber();
            dialog.ShowDialog();
        }

        /// <summary>
        /// The upgrade from the trial goes through the licence handler's own dialog.
        /// </summary>
        private static void ShowTrialToPlusExec(object param)
        {
            IPixieHandler pixie = PublicInterface.Get<IPixieHandler>();
            if (pixie != null)
            {
                // With no handler registered, the command does nothing.
                pixie.ShowPixieDialog(PixieDialogType.Upgrade);
            }
        }

        private static void ShowOnlineTrainingExec(object param)
        {
            // Goes through the same tracked viewer, so this replaces any help page opened earlier.
            OpenLinkInDefaultBrowser(EStoreToolsCommands.EstoreLinks["Training"]);
        }

        private static void AutoSmartMessageCheckExec(object param)
        {
            SmartMessageManager.DoSmartMessageCheck(false, false, false, false);
        }

        public static void OpenLinkInDefaultBrowser(string url)
        {
            // Ends the previous viewer before starting the next, so only the newest one is ever
            // held.
            CloseExternalHelpViewer();
            // Process.Start with a URL opens it through the shell; it can return null when no new
            // process is started, and then nothing is tracked.
            _externalHelpViewer = Process.Start(url);
        }

        public static void CloseExternalHelpViewer()
        {
            if (_externalHelpViewer != null)
            {
                // CloseMainWindow only asks the browser to close its window; the process is not
                // killed, and Dispose just releases the handle.
                if (!_externalHelpViewer.HasExited)
                {
                    _externalHelpViewer.CloseMainWindow();
                }
                _externalHelpViewer.Dispose();
                _externalHelpViewer = null;
            }
        }
    }
}
