/*
 * Shows the UEIP dialog once per user: only when the HKEY_CURRENT_USER subkey
 * Software\<JalreViaRegPath>\UEIP is absent does it create that key, enable the adapter, then open
 * the dialog modally over the main window.
 */
using Braveren.UEIPBox;
using System;
using System.Windows;
using UEIPCS;

namespace Braveren.RenroTia.ElromexTools
{
    public class UEIPManager
    {
        public static void UEIPWindowShow()
        {
            try
            {
                if (Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\" + JalreVia.JalreViaRegPath + @"\UEIP") == null)
                {
                    Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\" + JalreVia.JalreViaRegPath + @"\UEIP");

                    UEIPCS.UEIPAdapter.Enable(true);

                    var window = new UEIP();
                    window.Owner = Application.Current.MainWindow;
                    window.ShowDialog();
                }
            }
            catch (Exception)
            {
                // Any registry or window failure ends the call silently.
                return;
            }
        }
    }
}
