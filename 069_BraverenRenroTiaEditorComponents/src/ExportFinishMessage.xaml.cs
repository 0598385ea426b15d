/*
 * A modal dialog that records which follow-up action the user picked. Each action button sets its
 * own flag and closes the dialog with a true result. The OK button closes it with a true result
 * and sets no flag. The caller reads the four Run properties after ShowDialog returns. Setting
 * DialogResult closes the window, so one dialog instance records at most one choice.
 */
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.Export
{
    public partial class ExportFinishMessage : Braveren.AppFramework.WPF.BraverenWindow
    {

        /// <summary>
        /// All flags start false, so closing through OK or any path other than an action button
        /// leaves every Run property false.
        /// </summary>
        private bool _runQuickTime = false;
        private bool _runWebBrowser = false;
        private bool _runMediaplayer = false;
        private bool _runExplorer = false;
        public ExportFinishMessage()
        {
            InitializeComponent();
        }

        public bool RunQuickTime { get { return _runQuickTime; } }
        public bool RunWebBrowser { get { return _runWebBrowser; } }
        public bool RunMediaPlayer { get { return _runMediaplayer; } }
        public bool RunExplorer { get { return _runExplorer; } }

        private void OnExplorerClick(object sender, RoutedEventArgs e)
        {
            _runExplorer = true;
            this.DialogResult = true;
        }
        private void OnMediaPlayerClick(object sender, RoutedEventArgs e) 
        { 
            _runMediaplayer = true;
            this.DialogResult = true;
        }
        private void OnQuickTimeClick(object sender, RoutedEventArgs e)
        {
            _runQuickTime = true;
            this.DialogResult = true;
        }
        private void OnWebBrowserClick(object sender, RoutedEventArgs e)
        {
            _runWebBrowser = true;
            this.DialogResult = true;
        }
        private void OnOkClick(object sender, RoutedEventArgs e) { this.DialogResult = true; }
    }
}
