/*
 * Dialog window whose hyperlink handler reads an installed language setting from the registry,
 * turns it into a culture name and opens a localized download page, while the other handlers close
 * the window or set a true dialog result.
 */
using Microsoft.Win32;
using System.Windows;
using Braveren.RenroTia.ElromexTools;
using Braveren.AppFramework.WPF;

namespace Braveren.DirectXCompatibilityBox
{
    public partial class DirectXCompatibilityDialog : BraverenWindow
    {
        public DirectXCompatibilityDialog()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
        }

        private void CloseDialog(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BraverenWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void DirectXHypeLink_OnClick(object sender, RoutedEventArgs e)
        {
            string culture = "en-US";
            // The default " " string is returned when the value is missing and null when the key
            // is missing, so in either case the int check fails and culture stays en-US.
            object language = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\" + JalreVia.JalreViaRegPath + "\\Install", "Language ID", " ");
            if (language != null && (language is int))
            {
                // Each listed code maps to one culture name (1031 gives de-DE), and any other code
                // falls back to en-US.
                switch ((int)language)
                {
                    case 1029: culture = "cs-CZ"; break;
                    case 1031: culture = "de-DE"; break;
                    case 1033: culture = "en-US"; break;
                    case 1034: culture = "es-ES"; break;
                    case 1036: culture = "fr-FR"; break;
                    case 1040: culture = "it-IT"; break;
                    case 1041: culture = "ja-JP"; break;
                    case 1043: culture = "nl-NL"; break;
                    case 1045: culture = "pl-PL"; break;
                    case 1049: culture = "ru-RU"; break;
                    case 1053: culture = "sv-SE"; break;
                    default: culture = "en-US"; break;
                }
            }
            // The culture name becomes a path segment of the page address.
            System.Diagnostics.Process.Start("https://www.microsoft.com/" + culture + "/download/details.aspx?id=35");
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            // For a window shown with ShowDialog, setting this closes it and makes that call
            // return true.
            this.DialogResult = true;
        }

    }
}
