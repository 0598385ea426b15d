/*
 * Hosts a WebBrowser control in a WPF window and makes itself the DataContext, so XAML can bind to
 * its print, exit, back, forward, navigate and toolbar-toggle commands. NavigateTo takes a page
 * key or a URI string. Keys found in EStoreToolsCommands.EstoreLinks are replaced by their
 * address; anything else is parsed as a URI. Browser events drive the state shown in the window.
 * Navigating sets IsPageLoading, and LoadCompleted clears it and raises notifications for
 * CanGoBack and CanGoForward, which just read through to the browser. The browser is disposed in
 * OnClosed.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EStoreTools;

namespace Braveren.RenroTia.HelpTools
{
    // implement embedded browser inside the ngs gui


    /// <summary>
    /// Interaction logic for EstoreWindow.xaml
    /// </summary>
    public partial class EstoreWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Every command field is assigned in the parameterless constructor and exposed through a
        /// matching ICommand property.
        /// </summary>
        Braveren.AppFramework.WPF.ModelCommand _printCommand;
        Braveren.AppFramework.WPF.ModelCommand _exitCommand;

        Braveren.AppFramework.WPF.ModelCommand _backCommand;
        Braveren.AppFramework.WPF.ModelCommand _forwardCommand;
        Braveren.AppFramework.WPF.ModelCommand _navigateToCommand;
        Braveren.AppFramework.WPF.ModelCommand _toggleToolbarCommand;

        bool _isPageLoading = false;
        bool _isToolBarVisible = true;

        public bool IsPageLoading
        {
            get
            {
                return _isPageLoading;
            }
            set
            {
                // Unlike IsToolBarVisible, this setter raises PropertyChanged even when the value
                // is unchanged.
                _isPageLoading = value;
                OnPropertyChanged("IsPageLoading");
            }
        }
        
        public bool IsToolBarVisible
        {
            get
            {
                return _isToolBarVisible;
            }
            set
            {
                // The notification fires only on a real change, so ToggleToolbarCommandExecute
                // raises exactly one event per toggle.
                if (_isToolBarVisible != value)
                {
                    _isToolBarVisible = value;
                    OnPropertyChanged("IsToolBarVisible");
                }
            }
        }

        #region construction

        public EstoreWindow()
        {
            InitializeComponent();
            // The owner is whatever BraverenMessageBox.GetActiveWindow returns at construction
            // time.
            Owner = BraverenMessageBox.GetActiveWindow();
            _printCommand = new Braveren.AppFramework.WPF.ModelCommand(PrintCommandExecute, PrintCanExecute);
            _exitCommand = new Braveren.AppFramework.WPF.ModelCommand(ExitCommandExecute);

            _backCommand = new Braveren.AppFramework.WPF.ModelCommand(BackCommandExecute);
            _forwardCommand = new Braveren.AppFramework.WPF.ModelCommand(ForwardCommandExecute);
            _navigateToCommand = new Braveren.AppFramework.WPF.ModelCommand(NavigateToCommandExecute);
            _toggleToolbarCommand = new Braveren.AppFramework.WPF.ModelCommand(ToggleToolbarCommandExecute);

            // Bindings in the XAML resolve commands and properties such as IsPageLoading against
            // this window instance.
            DataContext = this;

            // Ctrl+F4 raises ApplicationCommands.Close. The CommandBinding below handles that
            // command by closing this window.
            InputBindings.Add(new KeyBinding(ApplicationCommands.Close, Key.F4, ModifierKeys.Control));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Close,
                (o, e) => { this.Close(); }));

            // These handlers are attached before the link constructor calls NavigateTo, so the
            // first navigation already updates IsPageLoading.
            webBrowser.Navigating += webBrowser_Navigating;
            webBrowser.LoadCompleted += webBrowser_LoadCompleted;
        }

        /// <summary>
        /// Chaining to this() makes sure webBrowser and the command fields exist before NavigateTo
        /// runs.
        /// </summary>
        public EstoreWindow(string link): this()
        {
            NavigateTo(link);
        }
        #endregion

        #region Print
        public ICommand PrintCommand
        {
            get { return _printCommand; }
        }

        private void PrintCommandExecute(object parameter)
        {
            // The cast gives null when no document is loaded or it is not an MSHTML document. In
            // that case printing does nothing.
            mshtml.IHTMLDocument2 doc = webBrowser.Document as mshtml.IHTMLDocument2;
            if (doc != null)
            {
                // The second argument, true, asks the browser to show its print user interface.
                doc.execCommand("Print", true, null);
            }
        }


        /// <summary>
        /// Always returns true, so the Print button stays enabled before a page loads; the execute
        /// method's null check handles that case.
        /// </summary>
        private bool PrintCanExecute(object param)
        {
            return true;
        }
        #endregion

        #region Exit
        public ICommand ExitCommand
        {
            get { return _exitCommand; }
        }

        private void ExitCommandExecute(object parameter)
        {
            this.Close();
        }
        #endregion

        #region Back
        public ICommand BackCommand
        {
            get { return _backCommand; }
        }

        private void BackCommandExecute(object parameter)
        {
            // The guard turns Back into a no-op when there is no history, so no exception is
            // thrown.
            if (webBrowser.CanGoBack)
            {
                webBrowser.GoBack();
            }
        }
        #endregion

        #region Forward
        public ICommand ForwardCommand
        {
            get { return _forwardCommand; }
        }

        private void ForwardCommandExecute(object parameter)
        {
            if (webBrowser.CanGoForward)
            {
                webBrowser.GoForward();
            }
        }
        #endregion

        #region NavigateTo
        public ICommand NavigateToCommand
        {
            get { return _navigateToCommand; }
        }

        private void NavigateToCommandExecute(object parameter)
        {
            // Parameters that are not strings, including null, are ignored.
            if (parameter is string)
                NavigateTo((string)parameter);
        }
        #endregion

        #region ToggleToolbar
        public ICommand ToggleToolbarCommand
        {
            get { return _toggleToolbarCommand; }
        }

        private void ToggleToolbarCommandExecute(object parameter)
        {
            IsToolBarVisible = !IsToolBarVisible;
        }
        #endregion

        #region internal event handler
        private void webBrowser_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            IsPageLoading = true;
        }

        private void webBrowser_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            IsPageLoading = false;
            // CanGoBack and CanGoForward are computed from the browser and nothing else notifies
            // for them. Bindings therefore refresh only when a load completes.
            OnPropertyChanged("CanGoBack");
            OnPropertyChanged("CanGoForward");
        }
        #endregion

        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

        /// <summary>
        /// IsMaximized is derived from WindowState, so it has to be announced by hand after each
        /// toggle.
        /// </summary>
        private void WindowMaximize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = (WindowState == WindowState.Maximized) ? WindowState.Normal : WindowState.Maximized;
            OnPropertyChanged("IsMaximized");
        }


        #region public properties
        public bool IsMaximized
        {
            get
            {
                return (WindowState == WindowState.Maximized);
            }
        }

        public bool CanGoBack
        {
            get
            {
                return webBrowser.CanGoBack;
            }
        }

        public bool CanGoForward
        {
            get
            {
                return webBrowser.CanGoForward;
            }
        }
        #endregion

        #region manage navigation
        private void NavigateTo(string link)
        {
            // For example, "Titles" is a key and navigates to its mapped address. A string such as
            // "Help" is not a key and becomes a relative Uri. A null link throws from ContainsKey.
            if (EStoreToolsCommands.EstoreLinks.ContainsKey(link))
                webBrowser.Navigate(new Uri(EStoreToolsCommands.EstoreLinks[link], UriKind.RelativeOrAbsolute));
            else
                webBrowser.Navigate(new Uri(link, UriKind.RelativeOrAbsolute));
        }
        #endregion

        #region Window Overrige

        protected override void OnClosed(EventArgs e)
        {
            // The browser is released before base.OnClosed raises the Closed event.
            webBrowser.Dispose();
            base.OnClosed(e);
        }

        #endregion
    }
}
