/*
 * A sign-in dialog. Its texts, links, logo and enable flags are WPF dependency properties, so XAML
 * can bind to them. The password and the two checkboxes are read directly from named controls.
 * Each edit of the user name or password recomputes CanSignIn, and pressing Return while it is
 * true takes the same path as the OK button. With an IUploadLogin, OK passes Url, UserName and
 * Password to DoLogin and closes with true only on Login_OK. Without one, OK only requires both
 * fields to be non-empty. A failed attempt leaves the dialog open and sets ShowLoginFailed.
 */
using Braveren.TaltaNia;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;

namespace Braveren.RenroTia.EditorComponents.Export
{
    public partial class QueryLoginDialog : Braveren.AppFramework.WPF.BraverenWindow
    {
        /// <summary>
        /// Each Enabled property defaults to true and each text or URL property defaults to an
        /// empty string, so a caller sets only what differs.
        /// </summary>
        public static DependencyProperty UrlEnabledProperty = DependencyProperty.Register("UrlEnabled", typeof(bool), typeof(QueryLoginDialog), new FrameworkPropertyMetadata(true) );
        public static DependencyProperty UrlProperty = DependencyProperty.Register("Url", typeof(string), typeof(QueryLoginDialog), new FrameworkPropertyMetadata(string.Empty) );

        public static DependencyProperty UserNameEnabledProperty = DependencyProperty.Register("UserNameEnabled", typeof(bool), typeof(QueryLoginDialog), new FrameworkPropertyMetadata(true) );
        public static DependencyProperty UserNameProperty = DependencyProperty.Register("UserName", typeof(string), typeof(QueryLoginDialog), new FrameworkPropertyMetadata(string.Empty));

        public static DependencyProperty PasswordEnabledProperty = DependencyProperty.Register("PasswordEnabled", typeof(bool), typeof(QueryLoginDialog), new FrameworkPropertyMetadata(true) );

        /// <summary>
        /// The headers and the logo default to null rather than an empty string, so they have no
        /// value until a caller sets one.
        /// </summary>
        public static readonly DependencyProperty SignInHeaderProperty = DependencyProperty.Register("SignInHeader", typeof(string), typeof(QueryLoginDialog), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty WelcomeLoginHeaderProperty = DependencyProperty.Register("WelcomeLoginHeader", typeof(string), typeof(QueryLoginDialog), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty LogoImageProperty = DependencyProperty.Register("LogoImage", typeof(DrawingImage), typeof(QueryLoginDialog), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Starts false. Inside this class only OnOkClick sets it: true after a rejected attempt,
        /// false after DoLogin accepts.
        /// </summary>
        public static DependencyProperty ShowLoginFailedProperty = DependencyProperty.Register("ShowLoginFailed", typeof(bool), typeof(QueryLoginDialog), new FrameworkPropertyMetadata(false));

        public static DependencyProperty CopyrightTextEnabledProperty = DependencyProperty.Register("CopyrightTextEnabled", typeof(bool), typeof(QueryLoginDialog), new FrameworkPropertyMetadata(true) );
        public static DependencyProperty CopyrightTextProperty = DependencyProperty.Register("CopyrightText", typeof(string), typeof(QueryLoginDialog), new FrameworkPropertyMetadata(string.Empty));

        public static DependencyProperty GetAccountURLEnabledProperty = DependencyProperty.Register("GetAccountURLEnabled", typeof(bool), typeof(QueryLoginDialog), new FrameworkPropertyMetadata(true) );
        public static DependencyProperty GetAccountURLProperty = DependencyProperty.Register("GetAccountURL", typeof(string), typeof(QueryLoginDialog), new FrameworkPropertyMetadata(string.Empty) );
        
        public static DependencyProperty PasswordHelpURLEnabledProperty = DependencyProperty.Register("PasswordHelpURLEnabled", typeof(bool), typeof(QueryLoginDialog), new FrameworkPropertyMetadata(true) );
        public static DependencyProperty PasswordHelpURLProperty = DependencyProperty.Register("PasswordHelpURL", typeof(string), typeof(QueryLoginDialog), new FrameworkPropertyMetadata(string.Empty) );

        public static DependencyProperty CopyRightURLEnabledProperty = DependencyProperty.Register("CopyRightURLEnabled", typeof(bool), typeof(QueryLoginDialog), new FrameworkPropertyMetadata(true) );
        public static DependencyProperty CopyRightURLProperty = DependencyProperty.Register("CopyRightURL", typeof(string), typeof(QueryLoginDialog), new FrameworkPropertyMetadata(string.Empty) );

        public static DependencyProperty TermsOfUseURLEnabledProperty = DependencyProperty.Register("TermsOfUseURLEnabled", typeof(bool), typeof(QueryLoginDialog), new FrameworkPropertyMetadata(true) );
        public static DependencyProperty TermsOfUseURLProperty = DependencyProperty.Register("TermsOfUseURL", typeof(string), typeof(QueryLoginDialog), new FrameworkPropertyMetadata(string.Empty) );

        /// <summary>
        /// Starts false, so the sign-in starts unavailable until UserNamePass_Changed finds both
        /// fields filled. OnTextBoxKeyUp checks it before submitting on Return.
        /// </summary>
        public static readonly DependencyProperty CanSignInProperty = DependencyProperty.Register("CanSignIn", typeof(bool), typeof(QueryLoginDialog), new FrameworkPropertyMetadata(false) );

        /// <summary>
        /// May be null. OnOkClick then skips any real login and only checks that both fields are
        /// filled.
        /// </summary>
        private IUploadLogin _uploadLogin;

        public QueryLoginDialog(IUploadLogin uploadLogin)
        {
            _uploadLogin = uploadLogin;
            // InitializeComponent must run before ShowRememberMe is set, because that setter
            // writes to RememberIDCtrl, which exists only after the XAML has loaded.
            InitializeComponent();
            ShowRememberMe = true;
        }

        public string SignInHeader
        {
            get { return (string)GetValue(SignInHeaderProperty); }
            set { SetValue(SignInHeaderProperty,value); }
        }

        public string WelcomeLoginHeader
        {
            get { return (string)GetValue(WelcomeLoginHeaderProperty); }
            set { SetValue(WelcomeLoginHeaderProperty, value); }
        }

        public DrawingImage LogoImage
        {
            get { return (DrawingImage)GetValue(LogoImageProperty); }
            set { SetValue(LogoImageProperty, value); }
        }

        public bool ShowLoginFailed
        {
            get { return (bool)GetValue(ShowLoginFailedProperty); }
            set { SetValue(ShowLoginFailedProperty, value); }
        }

        public bool UrlEnabled
        {
            get { return (bool)GetValue(UrlEnabledProperty); }
            set { SetValue(UrlEnabledProperty, value); }
        }

        public string Url
        {
            get { return (string)GetValue(UrlProperty); }
            set { SetValue(UrlProperty, value); }
        }

        public bool UserNameEnabled
        {
            get { return (bool)GetValue(UserNameEnabledProperty); }
            set { SetValue(UserNameEnabledProperty, value); }
        }

        public string UserName
        {
            get { return (string)GetValue(UserNameProperty); }
            set { SetValue(UserNameProperty, value); }
        }

        public bool PasswordEnabled
        {
            get { return (bool)GetValue(PasswordEnabledProperty); }
            set { SetValue(PasswordEnabledProperty, value); }
        }

        /// <summary>
        /// Not a dependency property. The value lives only in the PasswordBox, whose Password
        /// cannot be bound, so it is read from and written to the control directly.
        /// </summary>
        public string Password
        {
            get { return PasswordCtrl.Password; }
            set { PasswordCtrl.Password = value; }
        }

        public bool CopyrightTextEnabled
        {
            get { return (bool)GetValue(CopyrightTextEnabledProperty); }
            set { SetValue(CopyrightTextEnabledProperty, value); }
        }

        public string CopyrightText
        {
            get { return (string)GetValue(CopyrightTextProperty); }
            set { SetValue(CopyrightTextProperty, value); }
        }

        public bool GetAccountURLEnabled
        {
            get { return (bool)GetValue(GetAccountURLEnabledProperty); }
            set { SetValue(GetAccountURLEnabledProperty, value); }
        }

        public string GetAccountURL
        {
            get { return (string)GetValue(GetAccountURLProperty); }
            set { SetValue(GetAccountURLProperty, value); }
        }

        public bool PasswordHelpURLEnabled
        {
            get { return (bool)GetValue(PasswordHelpURLEnabledProperty); }
            set { SetValue(PasswordHelpURLEnabledProperty, value); }
        }

        public string PasswordHelpURL
        {
            get { return (string)GetValue(PasswordHelpURLProperty); }
            set { SetValue(PasswordHelpURLProperty, value); }
        }

        public bool CopyRightURLEnabled
        {
            get { return (bool)GetValue(CopyRightURLEnabledProperty); }
            set { SetValue(CopyRightURLEnabledProperty, value); }
        }

        public string CopyRightURL
        {
            get { return (string)GetValue(CopyRightURLProperty); }
            set { SetValue(CopyRightURLProperty, value); }
        }

        public bool TermsOfUseURLEnabled
        {
            get { return (bool)GetValue(TermsOfUseURLEnabledProperty); }
            set { SetValue(TermsOfUseURLEnabledProperty, value); }
        }

        public string TermsOfUseURL
        {
            get { return (string)GetValue(TermsOfUseURLProperty); }
            set { SetValue(TermsOfUseURLProperty, value); }
        }

        /// <summary>
        /// Gets and sets the checked state of RememberIDCtrl, not its visibility. The getter's
        /// .Value throws if IsChecked is null.
        /// </summary>
        public bool ShowRememberMe
        {
            get { return RememberIDCtrl.IsChecked.Value; }
            set { RememberIDCtrl.IsChecked = value; }
        }

        /// <summary>
        /// Also maps to a checked state, this time of KeepLoggedCtrl. Unlike remember-me, the
        /// constructor leaves it at whatever the XAML gives.
        /// </summary>
        public bool ShowKeepMeSignedIn
        {
            get { return KeepLoggedCtrl.IsChecked.Value; }
            set { KeepLoggedCtrl.IsChecked = value; }
        }

        public bool CanSignIn
        {
            get { return (bool)GetValue(CanSignInProperty); }
            set { SetValue(CanSignInProperty, value); }
        }

        /// <summary>
        /// Lets the user move the borderless window by dragging its top grid. The null-conditional
        /// call skips DragMove when no window is found.
        /// </summary>
        private void OnTopGridMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Window win = Window.GetWindow(this);
            win?.DragMove();
        }

        /// <summary>
        /// A false result closes the dialog and tells the caller that no sign-in took place.
        /// </summary>
        private void OnCloseBtnClick(object sender, RoutedEventArgs e) { this.DialogResult = false; }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            // Two validation paths. A real login goes through the injected service; without one,
            // only a presence check is made.
            if (_uploadLogin != null)
            {
                // Example: Login_OK sets ShowLoginFailed to false and closes with true. Any other
                // result keeps the window open and shows the failure.
                UploadLoginResult result =  _uploadLogin.DoLogin(Url, UserName, Password);
                ShowLoginFailed = result != UploadLoginResult.Login_OK;
                // Reads back the flag just assigned, so this test is the same as result ==
                // Login_OK.
                if( ShowLoginFailed == false )
                    DialogResult = true;
            }
            else
            {
                // Example: user "a" with an empty password marks failure and the dialog stays
                // open. Two non-empty values close it with true, without any check.
                if( string.IsNullOrEmpty( UserName ) || string.IsNullOrEmpty( Password ) )
                    ShowLoginFailed = true;
                else
                    this.DialogResult = true;
            }
        }

        /// <summary>
        /// Gives the clicked hyperlink's absolute URI to Process.Start rather than navigating
        /// inside the dialog.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
        }

        /// <summary>
        /// Stops both options from being on together: checking remember-ID clears keep-signed-in.
        /// </summary>
        private void RememberIDCtrl_Checked(object sender, RoutedEventArgs e)
        {
            KeepLoggedCtrl.IsChecked = false;
        }

        private void UserNamePass_Changed(object sender, RoutedEventArgs e)
        {
            // Reads the controls rather than the properties. Both must be non-empty, so user "a"
            // with an empty password gives false.
            CanSignIn = !string.IsNullOrEmpty(UserNameCtrl.Text) && !string.IsNullOrEmpty(PasswordCtrl.Password);
        }

        private void OnTextBoxKeyUp(object sender, KeyEventArgs e)
        {
            // Return submits only while CanSignIn is true. OnOkClick does not use its arguments,
            // so a null sender and a new RoutedEventArgs are enough.
            if (e.Key == Key.Return && CanSignIn)
                OnOkClick(null, new RoutedEventArgs());
        }
    }
}
