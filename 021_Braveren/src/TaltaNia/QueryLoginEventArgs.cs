/*
 * Mutable bag of login and upload settings passed to handlers. Nearly every property is
 * read-write, so handlers can both read the request and write back credentials or a cancel flag.
 */
using System;

namespace Braveren.TaltaNia
{
    public class QueryLoginEventArgs : System.EventArgs
    {
        /// <summary>
        /// Public field that the constructor does not set, so it is null until assigned.
        /// </summary>
        public IUploadLogin Login;

        /// <summary>
        /// Sets four flags to false explicitly. The remaining bools also start false, and the
        /// strings start null.
        /// </summary>
        public QueryLoginEventArgs()
        {
            ShowRememberMe = false;
            ShowKeepMeSignedIn = false;
            ForceLogin = false;
            UserCancelled = false;
        }

        public bool IsULLogin { get; set; }

        public string ProviderName { get; set; }

        public string StorageCookie { get; set; }

        public string URL { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string CopyrightText { get; set; }

        public string GetAccountURL { get; set; }

        public string PasswordHelpURL { get; set; }

        public string CopyRightURL { get; set; }

        public string TermsOfUseURL { get; set; }

        public bool ShowRememberMe { get; set; }

        public bool ShowKeepMeSignedIn { get; set; }

        public bool ForceLogin { get; set; }

        public bool ShowLoginFailed { get; set; }

        public bool UserCancelled { get; set; }

        public bool StartUpload { get; set; }

        public bool Is3DFormat { get; set; }

        public string VideoFormat { get; set; }

        public string Video3DFormat { get; set; }

        public string VideoTitle { get; set; }

        public string RenderedFilePath { get; set; }

        /// <summary>
        /// Starts as IntPtr.Zero until assigned.
        /// </summary>
        public IntPtr CustomData { get; set; }
    }
}
