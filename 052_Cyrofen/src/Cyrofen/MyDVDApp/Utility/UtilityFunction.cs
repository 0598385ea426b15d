/*
 * Keeps the application's process-wide settings and helpers in static members.
 * InitApplicationFeatueFromConfigurationFile reads a certificate file, the registry, an optional
 * cdkey.txt and the presence of codec files, and fills one shared dictionary plus three codec
 * flags. Most later getters read that dictionary and cast its entries directly, so the initializer
 * must run first and only once. The codec flags also trim the video extension list and shape the
 * open-file-dialog filter strings. Init_ICPU1 and Destory_ICPU1 bracket the life of the shared
 * messaging objects that Upgrade and Register use; the rest are locale mapping, file, image and
 * window helpers.
 */
using Cyrofen.Samples;
using Cyrofen.WinSDKHelper;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Shell;
using Microsoft.WindowsAPICodePack.Taskbar;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Cyrofen.MyDVDApp.Utility
{
    /// <summary>
    /// Every member is static, so all callers share one feature dictionary, one set of codec flags
    /// and one messaging-system instance per process.
    /// </summary>
    public class UtilityFunction
    {
        /// <summary>
        /// Extensions are joined with no separator and later searched by substring, so the dot on
        /// each entry is what keeps them apart. The initializer removes the entries whose demuxer
        /// is missing, so what this holds depends on whether that call has already run.
        /// </summary>
        public static String FileType_OfVideoFile = ".mp4" + ".mpg" + ".wmv" + ".avi" + ".mov" + ".asf" + ".mpeg2" + ".m2ts" + ".mts" + ".3gp";

        /// <summary>
        /// Kept in the same joined form as the video list; nothing in this class edits the photo or
        /// audio lists.
        /// </summary>
        public static String FileType_OfPhotoFile = ".png" + ".jpg" + ".jpeg" + ".gif";
        public static String FileType_OfAudioFile = ".mp3" + ".wav";

        /// <summary>
        /// WM_APPCOMMAND carries the command in the high word of lParam, so each value is the
        /// command number shifted left by 16 bits; for example 0xA0000 is 10 &lt;&lt; 16.
        /// </summary>
        private const int APPCOMMAND_VOLUME_MUTE = 0x80000;
        private const int APPCOMMAND_VOLUME_UP = 0xA0000;
        private const int APPCOMMAND_VOLUME_DOWN = 0x90000;
        private const int WM_APPCOMMAND = 0x319;

        /// <summary>
        /// Sends synchronously: the call returns only after the target window's procedure has
        /// handled the message.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr SendMessageW(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Frees the GDI bitmap handle that Bitmap.GetHbitmap creates; GrabWindowBitmapToSource
        /// calls it in a finally block so the handle is released even when the conversion throws.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Read under HKEY_LOCAL_MACHINE by GetInstalledAppLocalID, which takes the
        /// Current_Language_ID value from it.
        /// </summary>
        private const string LCID_KEY = @"SOFTWARE\Valletra\MYDVD\VideoUI\MPSOptions";
        /// <summary>
        /// Resolved against the executing assembly's folder; GetFirstInstalledAvaiAppLocalID
        /// expects its subfolders to be named by decimal locale ids, such as "1033".
        /// </summary>
        private const string RESOURCE_FOLDER = "Resources\\Shared\\Locale";

        /// <summary>
        /// GetBraveRenLanguage appends "\Install" to this path and reads a "Language ID" value
        /// there.
        /// </summary>
        private const string Braveren_KEY = @"SOFTWARE\Braveren\Studio 19";

        #region features From Configuration file


        /// <summary>
        /// Stays null until the initializer runs, so any getter that indexes it before then throws
        /// NullReferenceException. It is created once and never cleared, and the initializer fills
        /// it with Add; a second call therefore throws ArgumentException on the first key it
        /// repeats.
        /// </summary>
        private static IDictionary<string, Object> featuresFromConfigfile = null;

        #endregion

        /// <summary>
        /// Reads the feature flags from MyDVD.rxc under the application path:
        /// 1) avchd-project
        /// 2) bd-project
        /// 3) dvd-project
        /// 4) product-name
        /// 5) register-allowed
        /// 6) upgrade-allowed
        /// 7) bd-activate-key, bd-activate-lan and show-activate-blur-menuitem
        /// 8) activate-bd-productname
        /// 9) active-product-registry
        /// 10) vsp-bd-enabled (VSP_Install_RegKey GetValue("Path") combined with VSP_CheckBDFile)
        /// </summary>
        /// <param name="appPath"></param>
        public static void InitApplicationFeatueFromConfigurationFile(string appPath)
        {
            // The certificate file is expected directly inside appPath; all per-field reads below
            // depend on it existing.
            string RCSLIdPath = System.IO.Path.Combine(appPath, "MyDVD.rxc");
            // The capacity of 5 is only a starting size; the dictionary grows to hold the fifteen
            // or so keys added below.
            if (featuresFromConfigfile == null)
                featuresFromConfigfile = new Dictionary<string, Object>(5);

            // There are three outcomes. If the file is missing, the else branch adds fixed
            // defaults. If opening or reading the certificate throws COMException, the outer catch
            // adds the same defaults. Otherwise each field is read on its own, with its own
            // fallback.
            if (File.Exists(RCSLIdPath))
            {
                try
                {
                    // secret key K in the RCSLParser.h
                    RCSL.Certificate cf = new RCSL.CertificateClass();
                    // The 'as' cast yields null if the COM object lacks the interface; in that
                    // case the whole field block is skipped and no certificate-based key is added.
                    RCSL.ICertificate certificate = cf as RCSL.ICertificate;

                    if (certificate != null)
                    {
                        // Read must come before any GetField call. A COMException from Read
                        // reaches the outer catch before any key has been added, so the defaults
                        // there do not collide with earlier Adds.
                        certificate.Read(RCSLIdPath, "<RCSL_CERTIFICATE_KEY>");

                        try
                        {
                            // Each flag follows the same pattern: GetField returns an array whose
                            // first string is trimmed and compared with "1". For example " 1 "
                            // gives true, while "0" or "yes" gives false. A COMException from
                            // GetField stores false instead.
                            Array arrayField = certificate.GetField("Avchd") as Array;
                            featuresFromConfigfile.Add("avchd-project", (((String)arrayField.GetValue(0)).Trim() == "1" ? true : false));
                        }
                        catch (COMException)
                        {
                            featuresFromConfigfile.Add("avchd-project", false);
                        }

                        try
                        {
                            Array arrayField = certificate.GetField("Bluray") as Array;
                            featuresFromConfigfile.Add("bd-project", (((String)arrayField.GetValue(0)).Trim() == "1" ? true : false));
                        }
                        catch (COMException)
                        {
                            featuresFromConfigfile.Add("bd-project", false);
                        }

                        try
                        {

                            Array arrayField = certificate.GetField("DVD") as Array;
                            featuresFromConfigfile.Add("dvd-project", (((String)arrayField.GetValue(0)).Trim() == "1" ? true : false));
                        }
                        catch (COMException)
                        {
                            featuresFromConfigfile.Add("dvd-project", false);
                        }
                        
                        try
                        {
                            // Unlike its neighbours, this flag comes from whether mc_enc_hevc.dll
                            // exists in appPath, not from a certificate field.
                            string mc_enc_hevc = System.IO.Path.Combine(appPath, "mc_enc_hevc.dll");
                            featuresFromConfigfile.Add("uhdbd-project", (File.Exists(mc_enc_hevc) ? true : false));
                        }
                        catch (COMException)
                        {
                            featuresFromConfigfile.Add("uhdbd-project", false);
                        }


                        try
                        {
                            // The trimmed name is also the fallback for "activate-bd-productname"
                            // further down and the title passed to SetProductTitle in Init_ICPU1,
                            // so this key must be added before those reads.
                            Array arrayField = certificate.GetField("ProductName") as Array;
                            featuresFromConfigfile.Add("product-name", ((String)arrayField.GetValue(0)).Trim());
                        }
                        catch (COMException)
                        {
                            // The same literal default is used by the two all-defaults branches.
                            featuresFromConfigfile.Add("product-name", "MyDVD");
                        }

                        try
                        {
                            // Read by EnableBlurayAuthoringAlways; when it is true,
                            // BDProjectEnabled skips every activation check.
                            Array arrayField = certificate.GetField("BlurayAuthoringAllEnabled") as Array;
                            featuresFromConfigfile.Add("bluray-authoring-all-enabled", (((String)arrayField.GetValue(0)).Trim() == "1" ? true : false));
                        }
                        catch (COMException)
                        {
                            featuresFromConfigfile.Add("bluray-authoring-all-enabled", false);
                        }

                        try
                        {
                            // May be switched back to false at the end of the initializer once
                            // AppHasBeenRegister reports true.
                            Array arrayField = certificate.GetField("AllowRegister") as Array;
                            featuresFromConfigfile.Add("register-allowed", (((String)arrayField.GetValue(0)).Trim() == "1" ? true : false));
                        }
                        catch (COMException)
                        {
                            featuresFromConfigfile.Add("register-allowed", false);
                        }

                        try
                        {
                            Array arrayField = certificate.GetField("AllowUpgrade") as Array;
                            featuresFromConfigfile.Add("upgrade-allowed", (((String)arrayField.GetValue(0)).Trim() == "1" ? true : false));
                        }
                        catch (COMException)
                        {
                            featuresFromConfigfile.Add("upgrade-allowed", false);
                        }

                        try
                        {
                            // Returned as-is by ShowActivateBlurayMenuItem.
                            Array arrayField = certificate.GetField("ShowActivateBlurayMenuItem") as Array;
                            featuresFromConfigfile.Add("show-activate-blur-menuitem", (((String)arrayField.GetValue(0)).Trim() == "1" ? true : false));
                        }
                        catch (COMException)
                        {
                            featuresFromConfigfile.Add("show-activate-blur-menuitem", false);
                        }

                        try
                        {
                            // This key keeps its capitalised spelling "Hide-Chapter", and
                            // HideChapter reads it with exactly that spelling. Neither
                            // all-defaults branch adds it.
                            Array arrayField = certificate.GetField("HideChapter") as Array;
                            featuresFromConfigfile.Add("Hide-Chapter", (((String)arrayField.GetValue(0)).Trim() == "1" ? true : false));
                        }
                        catch (COMException)
                        {
                            featuresFromConfigfile.Add("Hide-Chapter", false);
                        }

                        try
                        {
                            Array arrayField = certificate.GetField("ActivateBlurayProductName") as Array;
                            // An empty array is turned into a COMException on purpose, so the
                            // catch below supplies the fallback rather than GetValue(0) throwing
                            // IndexOutOfRangeException.
                            if (arrayField.Length == 0)
                                throw new COMException("No Value For Key ActivateBlurayProductName");
                            featuresFromConfigfile.Add("activate-bd-productname", ((String)arrayField.GetValue(0)).Trim());
                        }
                        catch (COMException)
                        {
                            // Copies whatever "product-name" already holds, either the certificate
                            // value or the default; this depends on that key having been added
                            // above.
                            featuresFromConfigfile.Add("activate-bd-productname", featuresFromConfigfile["product-name"]);
                        }

                        try
                        {
                            // The field names a registry subkey path. The lookup tries
                            // HKEY_CURRENT_USER first, then, on a 64-bit OS, the 64-bit and then
                            // the 32-bit view of HKEY_LOCAL_MACHINE, or the plain
                            // HKEY_LOCAL_MACHINE on a 32-bit OS. The first key found supplies the
                            // CD key.
                            Array arrayField = certificate.GetField("BlurayActivatedKey") as Array;
                            if (arrayField.Length == 0)
                                throw new COMException("No Value For Key BlurayActivatedKey");
                            string activedProductRegistryItem = ((String)arrayField.GetValue(0)).Trim();

                            Boolean bFound = false;

                            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(activedProductRegistryItem))
                            {
                                if (key != null)
                                {
                                    String cdKey = String.Empty;
                                    // "Key" is preferred and "SuiteCDKey" is the fallback. The 'as
                                    // String' cast stores null when the value is absent or not a
                                    // string, and the later IsNullOrEmpty check treats that null
                                    // like an empty key.
                                    if (key.GetValue("Key") != null)
                                    {
                                        cdKey = key.GetValue("Key") as String;
                                    }
                                    else
                                    {
                                        cdKey = key.GetValue("SuiteCDKey") as String;
                                    }
                                    featuresFromConfigfile.Add("bd-activate-key", cdKey);
                                    // "active-product-registry" is added only when the key is
                                    // found in HKEY_CURRENT_USER or in the 64-bit view. For
                                    // example, a key present only in the 32-bit view sets
                                    // "bd-activate-key" but leaves this entry absent, and
                                    // Init_ICPU1 then uses its literal fallback path.
                                    featuresFromConfigfile.Add("active-product-registry", activedProductRegistryItem);
                                    bFound = true;
                                }
                            }

                            if (!bFound)
                            {
                                if (Environment.Is64BitOperatingSystem)
                                {
                                    // Asking for the 64-bit view explicitly means a 32-bit process
                                    // still reads the native hive rather than the redirected one.
                                    RegistryKey hkeyLocalMachineX64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                                    if (hkeyLocalMachineX64 != null)
                                    {
                                        using (RegistryKey key = hkeyLocalMachineX64.OpenSubKey(activedProductRegistryItem))
                                        {
                                            if (key != null)
                                            {
                                                String cdKey = String.Empty;
                                                if (key.GetValue("Key") != null)
                                                {
                                                    cdKey = key.GetValue("Key") as String;
                                                }
                                                else
                                                {
                                                    cdKey = key.GetValue("SuiteCDKey") as String;
                                                }
                                                featuresFromConfigfile.Add("bd-activate-key", cdKey);
                                                featuresFromConfigfile.Add("active-product-registry", activedProductRegistryItem);
                                                bFound = true;
                                            }
                                        }
                                    }

                                    if (!bFound)
                                    {
                                        // The second attempt uses the 32-bit view, which on a
                                        // 64-bit OS is the redirected branch that 32-bit
                                        // installers write to.
                                        hkeyLocalMachineX64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                                        if (hkeyLocalMachineX64 != null)
                                        {
                                            using (RegistryKey key = hkeyLocalMachineX64.OpenSubKey(activedProductRegistryItem))
                                            {
                                                if (key != null)
                                                {
                                                    String cdKey = String.Empty;
                                                    if (key.GetValue("Key") != null)
                                                    {
                                                        cdKey = key.GetValue("Key") as String;
                                                    }
                                                    else
                                                    {
                                                        cdKey = key.GetValue("SuiteCDKey") as String;
                                                    }
                                                    featuresFromConfigfile.Add("bd-activate-key", cdKey);
                                                    bFound = true;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A 32-bit OS has only one registry view, so a single lookup
                                    // is enough.
                                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(activedProductRegistryItem))
                                    {
                                        if (key != null)
                                        {
                                            String cdKey = String.Empty;
                                            if (key.GetValue("Key") != null)
                                            {
                                                cdKey = key.GetValue("Key") as String;
                                            }
                                            else
                                            {
                                                cdKey = key.GetValue("SuiteCDKey") as String;
                                            }
                                            featuresFromConfigfile.Add("bd-activate-key", cdKey);
                                            bFound = true;
                                        }
                                    }
                                }
                            }

                            // When no hive has the key, an empty string is stored; the cdkey.txt
                            // step below may replace it.
                            if (!bFound)
                            {
                                featuresFromConfigfile.Add("bd-activate-key", String.Empty);
                            }
                        }
                        catch (COMException)
                        {
                            featuresFromConfigfile.Add("bd-activate-key", String.Empty);
                        }


                        try
                        {
                            // The field is expected to hold a full registry path. Only paths
                            // containing "HKEY_LOCAL_MACHINE\" are handled: that prefix is
                            // stripped to form a subkey, for example
                            // "HKEY_LOCAL_MACHINE\Software\X\3.0" becomes "Software\X\3.0". Paths
                            // under any other hive add nothing.
                            Array arrayField = certificate.GetField("VSP_Install_RegKey") as Array;
                            if (arrayField.Length > 0)
                            {
                                string bdReg = (String)arrayField.GetValue(0);
                                if (bdReg.IndexOf(@"HKEY_LOCAL_MACHINE\") >= 0)
                                {
                                    bdReg = bdReg.Replace(@"HKEY_LOCAL_MACHINE\", "");
                                    if (Environment.Is64BitOperatingSystem)
                                    {
                                        bool bFound = false;
                                        RegistryKey hkeyLocalMachineX64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                                        if (hkeyLocalMachineX64 != null)
                                        {
                                            using (RegistryKey key = hkeyLocalMachineX64.OpenSubKey(bdReg))
                                            {
                                                if (key != null)
                                                {
                                                    // The key's "Path" value is treated as a folder, and
                                                    // the VSP_CheckBDFile field gives a file name inside
                                                    // it. Only when that combined file exists is
                                                    // "vsp-bd-enabled" added; BDProjectEnabled tests
                                                    // only that the key is present, not its "1" value.
                                                    string strPath = key.GetValue("Path") as string;
                                                    if (!String.IsNullOrEmpty(strPath))
                                                    {
                                                        Array arrayField1 = certificate.GetField("VSP_CheckBDFile") as Array;
                                                        if (arrayField1.Length > 0)
                                                        {
                                                            string strCheckBdFile = Path.Combine(strPath, (String)arrayField1.GetValue(0));
                                                            if (File.Exists(strCheckBdFile))
                                                            {
                                                                featuresFromConfigfile.Add("vsp-bd-enabled", "1");
                                                                bFound = true;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // The 32-bit view is tried only when the 64-bit view did
                                        // not lead to an existing check file.
                                        if (!bFound)
                                        {
                                            hkeyLocalMachineX64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                                            if (hkeyLocalMachineX64 != null)
                                            {
                                                using (RegistryKey key = hkeyLocalMachineX64.OpenSubKey(bdReg))
                                                {
                                                    if (key != null)
                                                    {
                                                        string strPath = key.GetValue("Path") as string;
                                                        if (!String.IsNullOrEmpty(strPath))
                                                        {
                                                            Array arrayField1 = certificate.GetField("VSP_CheckBDFile") as Array;
                                                            if (arrayField1.Length > 0)
                                                            {
                                                                string strCheckBdFile = Path.Combine(strPath, (String)arrayField1.GetValue(0));
                                                                if (File.Exists(strCheckBdFile))
                                                                {
                                                                    featuresFromConfigfile.Add("vsp-bd-enabled", "1");
                                                                    bFound = true;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // On a 32-bit OS the single default view is searched, and
                                        // there is no second attempt.
                                        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(bdReg))
                                        {
                                            if (key != null)
                                            {
                                                string strPath = key.GetValue("Path") as string;
                                                if (!String.IsNullOrEmpty(strPath))
                                                {
                                                    Array arrayField1 = certificate.GetField("VSP_CheckBDFile") as Array;
                                                    if (arrayField1.Length > 0)
                                                    {
                                                        string strCheckBdFile = Path.Combine(strPath, (String)arrayField1.GetValue(0));
                                                        if (File.Exists(strCheckBdFile))
                                                        {
                                                            featuresFromConfigfile.Add("vsp-bd-enabled", "1");
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                        }
                        catch (COMException)
                        {

                        }


                        try
                        {
                            // The same three-step registry search as for the CD key, this time
                            // reading "InstalledLanguage". GetInstalledAppLanguage later parses
                            // that value as a locale number.
                            Array arrayField = certificate.GetField("BlurayActivatedInstallLan") as Array;
                            if (arrayField.Length == 0)
                                throw new COMException("No Value For Key BlurayActivatedInstallLan");
                            string activedProductRegistryItem = ((String)arrayField.GetValue(0)).Trim();

                            Boolean bFound = false;

                            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(activedProductRegistryItem))
                            {
                                if (key != null)
                                {
                                    // A missing value stores null. GetInstalledAppLanguage passes
                                    // null to int.TryParse, which returns false, so null falls
                                    // back to the installed locale just as an empty string does.
                                    String cdKey = key.GetValue("InstalledLanguage") as String;
                                    featuresFromConfigfile.Add("bd-activate-lan", cdKey);
                                    bFound = true;
                                }
                            }

                            if (!bFound)
                            {
                                if (Environment.Is64BitOperatingSystem)
                                {
                                    RegistryKey hkeyLocalMachineX64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                                    if (hkeyLocalMachineX64 != null)
                                    {
                                        using (RegistryKey key = hkeyLocalMachineX64.OpenSubKey(activedProductRegistryItem))
                                        {
                                            if (key != null)
                                            {
                                                String cdKey = key.GetValue("InstalledLanguage") as String;
                                                featuresFromConfigfile.Add("bd-activate-lan", cdKey);
                                                bFound = true;
                                            }
                                        }
                                    }

                                    if (!bFound)
                                    {
                                        hkeyLocalMachineX64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                                        if (hkeyLocalMachineX64 != null)
                                        {
                                            using (RegistryKey key = hkeyLocalMachineX64.OpenSubKey(activedProductRegistryItem))
                                            {
                                                if (key != null)
                                                {
                                                    String cdKey = key.GetValue("InstalledLanguage") as String;
                                                    featuresFromConfigfile.Add("bd-activate-lan", cdKey);
                                                    bFound = true;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(activedProductRegistryItem))
                                    {
                                        if (key != null)
                                        {
                                            String cdKey = key.GetValue("InstalledLanguage") as String;
                                            featuresFromConfigfile.Add("bd-activate-lan", cdKey);
                                            bFound = true;
                                        }
                                    }
                                }
                            }

                            if (!bFound)
                            {
                                // An empty string makes GetInstalledAppLanguage fall back to the
                                // locale id stored in the registry.
                                featuresFromConfigfile.Add("bd-activate-lan", "");
                            }
                        }
                        catch (COMException)
                        {
                            featuresFromConfigfile.Add("bd-activate-lan", "");
                        }
                    }
                }
                catch (COMException ce)
                {
                    // The defaults here match the file-missing branch. "Hide-Chapter" and
                    // "vsp-bd-enabled" are not among them.
                    System.Diagnostics.Debug.WriteLine(ce.Message);
                    featuresFromConfigfile.Add("avchd-project", false);
                    featuresFromConfigfile.Add("bd-project", false);
                    featuresFromConfigfile.Add("dvd-project", false);
                    featuresFromConfigfile.Add("uhdbd-project", false);
                    featuresFromConfigfile.Add("product-name", "MyDVD");
                    featuresFromConfigfile.Add("register-allowed", false);
                    featuresFromConfigfile.Add("upgrade-allowed", false);
                    featuresFromConfigfile.Add("bd-activate-key", String.Empty);
                    featuresFromConfigfile.Add("show-activate-blur-menuitem", false);
                    featuresFromConfigfile.Add("activate-bd-productname", "MyDVD");
                    featuresFromConfigfile.Add("active-product-registry", "SOFTWARE\\Valletra\\MyDVD\\1.0\\Valletra MyDVD");
                    featuresFromConfigfile.Add("bluray-authoring-all-enabled", false);
                    featuresFromConfigfile.Add("bd-activate-lan", "");
                }
            }
            else
            {
                featuresFromConfigfile.Add("avchd-project", false);
                featuresFromConfigfile.Add("bd-project", false);
                featuresFromConfigfile.Add("dvd-project", false);
                featuresFromConfigfile.Add("uhdbd-project", false);
                featuresFromConfigfile.Add("product-name", "MyDVD");
                featuresFromConfigfile.Add("register-allowed", false);
                featuresFromConfigfile.Add("upgrade-allowed", false);
                featuresFromConfigfile.Add("bd-activate-key", String.Empty);
                featuresFromConfigfile.Add("show-activate-blur-menuitem", false);
                featuresFromConfigfile.Add("activate-bd-productname", "MyDVD");
                featuresFromConfigfile.Add("active-product-registry", "SOFTWARE\\Valletra\\MyDVD\\1.0\\Valletra MyDVD");
                featuresFromConfigfile.Add("bluray-authoring-all-enabled", false);
                featuresFromConfigfile.Add("bd-activate-lan", "");
            }

            // The three codec flags depend only on demuxer files in appPath, whatever branch ran
            // above; they only ever move from false to true.
            if (System.IO.File.Exists(System.IO.Path.Combine(appPath, "SonicHDDemuxer.dll ")))
            {
                _bM2tsEnabled = true;
            }

            #region Application Path define
            String strAppPath = appPath;
            #endregion

            if (System.IO.File.Exists(System.IO.Path.Combine(strAppPath, "mc_demux_mp4_ds.ax")))
            {
                _bMp4Enabled = true;
            }
            if (System.IO.File.Exists(System.IO.Path.Combine(strAppPath, "mc_demux_mp2_ds.ax")))
            {
                _bMpgEnabled = true;
            }

            // Replace removes every occurrence of the substring. For example, without the MPEG-2
            // demuxer, ".mpg" and ".mpeg2" are cut out, leaving
            // ".mp4.wmv.avi.mov.asf.m2ts.mts.3gp" when the other two flags are set.
            if (_bMp4Enabled == false)
            {
                FileType_OfVideoFile = FileType_OfVideoFile.Replace(".mp4", "");
            }
            if (_bM2tsEnabled == false)
            {
                FileType_OfVideoFile = FileType_OfVideoFile.Replace(".m2ts", "").Replace(".mts", "");
            }
            if (_bMpgEnabled == false)
            {
                FileType_OfVideoFile = FileType_OfVideoFile.Replace(".mpg", "").Replace(".mpeg2", "");
            }

            // A CD key from cdkey.txt is used only when neither the certificate nor the registry
            // gave one. Lines are read until end of file or the first empty line. Lines not
            // containing "cdkey" in any letter case are skipped, and a later matching line
            // overwrites an earlier one.
            if (String.IsNullOrEmpty((String)featuresFromConfigfile["bd-activate-key"]))
            {
                string cdKeysSaveTxtPath = Path.Combine(appPath, "cdkey.txt");
                if (File.Exists(cdKeysSaveTxtPath))
                {
                    using (StreamReader sr = File.OpenText(cdKeysSaveTxtPath))
                    {
                        while (!sr.EndOfStream)
                        {
                            string strText = sr.ReadLine();
                            if (String.IsNullOrEmpty(strText))
                                break;
                            if (strText.ToLower().IndexOf("cdkey") < 0)
                                continue;
                            // For example "CDKey=ABCD" splits into ["CDKey","ABCD"]; index 0
                            // matches, i moves to 1 and "ABCD" is stored. "cdkey = X" does not
                            // match, because the token "cdkey " keeps its space.
                            string[] cdkeys = strText.Split('=');
                            if (cdkeys.Count() > 1)
                            {
                                int i = 0;
                                Boolean bFound = false;
                                for (; i < cdkeys.Count(); i++)
                                {
                                    if (cdkeys[i].ToLower() == "cdkey")
                                    {
                                        bFound = true;
                                        i++;
                                        break;
                                    }
                                }
                                // The upper bound check rejects a line that ends with the marker,
                                // such as "x=cdkey", where i becomes 2 in a 2-element array.
                                if (bFound && i >= 0 && i < cdkeys.Count())
                                {
                                    featuresFromConfigfile["bd-activate-key"] = cdkeys[i];
                                }
                            }
                        }
                    }
                }
            }


            // If AppHasBeenRegister reports true while the certificate allowed registration, the
            // option is turned off. Note that AppHasBeenRegister also returns true when its
            // registry key is missing.
            if (featuresFromConfigfile.ContainsKey("register-allowed"))
            {
                bool bNoRgister = (bool)featuresFromConfigfile["register-allowed"];
                if (AppHasBeenRegister() && bNoRgister)
                {
                    featuresFromConfigfile["register-allowed"] = false;
                }
            }

        }//end InitApplicationFeatueFromConfigurationFile


        /// <summary>
        /// This does nothing unless Init_ICPU1 has set msg. It sends a bubble-only push message for
        /// the access event and then opens the update check under ownerWindow; a nonzero return is
        /// only logged.
        /// </summary>
        public static void Upgrade(IntPtr ownerWindow, string strAppPath)
        {
            if (msg != null)
            {
                CSIPM.ePCU_FUNCTIONS_RETURN iRet = CSIPM.ePCU_FUNCTIONS_RETURN.ePCU_ErrorUnknown;
                iRet = msg.InvokePushMessage(CSIPM.ePCU_AppRunTimeEvent.ePCUOnAccess, CSIPM.eIPM_PUSH_MSG_INVOKE.eIPM_PUSH_MSG_INVOKE_BUBBLE_ONLY, IntPtr.Zero);
                if (iRet != 0)
                {
                    System.Diagnostics.Debug.WriteLine("InvokePushMessage() failed", iRet.ToString());
                }
            }
            if (msg != null)
            {
                msg.CheckForUpdates(ownerWindow);
            }
        }
        /// <summary>
        /// Same precondition and push message as Upgrade, but it then shows the message preference
        /// UI instead of checking for updates.
        /// </summary>
        public static void Register(IntPtr ownerWindow, string strAppPath)
        {
            if (msg != null)
            {
                CSIPM.ePCU_FUNCTIONS_RETURN iRet = CSIPM.ePCU_FUNCTIONS_RETURN.ePCU_ErrorUnknown;
                iRet = msg.InvokePushMessage(CSIPM.ePCU_AppRunTimeEvent.ePCUOnAccess, CSIPM.eIPM_PUSH_MSG_INVOKE.eIPM_PUSH_MSG_INVOKE_BUBBLE_ONLY, IntPtr.Zero);
                if (iRet != 0)
                {
                    System.Diagnostics.Debug.WriteLine("InvokePushMessage() failed", iRet.ToString());
                }
            }
            if (msg != null)
            {
                msg.ShowMessagePreferenceUI(ownerWindow);
            }
        }

        /// <summary>
        /// ICPU1
        /// </summary>
        /// <param name="appPath"></param>
        public static void Init_ICPU1(string appPath)
        {
            // The two-letter code serves both as a subfolder of appPath for language data and as
            // the language code. Codes outside the seven mapped languages become "EN".
            string appLanguage = UtilityFunction.GetInstalledAppLanguageOfTwoLetters();


            {
                // msg is assigned before Init is checked, so it stays non-null even when Init
                // fails, and Upgrade, Register and Destory_ICPU1 will still call into it.
                msg = new CSIPM.MessagingSystem();
                if (msg.Init("") == false)
                {
                    System.Diagnostics.Debug.WriteLine("MessagingSystem Init() failed");
                }
                else
                {
                    CSIPM.IMessagingSystem MsSys_itf = msg;
                    MsSys_itf.SetCallback(callBack);

                    string activedRegKey = String.Empty;
                    // ContainsKey needs the feature dictionary, so the configuration initializer
                    // must run before this method. The entry can be absent when the CD key was
                    // found only in a 32-bit registry view.
                    if (featuresFromConfigfile.ContainsKey("active-product-registry"))
                    {
                        activedRegKey = featuresFromConfigfile["active-product-registry"] as String;
                    }
                    else
                    {
                        activedRegKey = "SOFTWARE\\Valletra\\MyDVD\\1.0\\Valletra MyDVD";
                    }
                    // The language data path is appPath plus the two-letter code; for example
                    // "C:\App" and "FR" give "C:\App\FR".
                    ipcuCore = MsSys_itf.CreatePCU(appPath, "MDPCUNLR.dll",
                                Path.Combine(appPath, appLanguage),
                                 "PCUDataIntl.dll",
                                activedRegKey,
                                "MD01",
                                "MD01");
                    // A null core leaves ipcuCore null while msg stays set; the method only logs
                    // the failure and does not stop the application.
                    if (ipcuCore == null)
                    {
                        System.Diagnostics.Debug.WriteLine("CreatePCU() failed - Abort Application");
                    }
                    else
                    {
                        CSIPM.IPCUCore core_itf = ipcuCore;
                        CSIPM.ePCU_FUNCTIONS_RETURN iRet = CSIPM.ePCU_FUNCTIONS_RETURN.ePCU_ErrorUnknown;
                        iRet = core_itf.SetLangCode(appLanguage, null);
                        if (iRet != 0)
                        {
                            System.Diagnostics.Debug.WriteLine("SetLangCode() failed", iRet.ToString());
                        }
                        iRet = core_itf.SetProductTitle(featuresFromConfigfile["product-name"] as string, null);
                        if (iRet != 0)
                        {
                            System.Diagnostics.Debug.WriteLine("SetProductTitle() failed", iRet.ToString());
                        }
                        // The steps below run in a fixed order: EULA agreement, then
                        // authentication, then product registration, resuming pending installs and
                        // the launch popup. The last four run only if both AgreedToEULA and
                        // VerifyAuthentication return 0.
                        iRet = core_itf.AgreedToEULA("", IntPtr.Zero);
                        if (iRet != 0)
                        {
                            System.Diagnostics.Debug.WriteLine("AgreedToEULA() failed - Abort Application", iRet.ToString());
                        }
                        else
                        {
                            iRet = MsSys_itf.VerifyAuthentication(false, true, IntPtr.Zero);
                            if (iRet != 0)
                            {
                                System.Diagnostics.Debug.WriteLine("VerifyAuthenticateion() failed - Abort Application", iRet.ToString());
                            }
                            else
                            {
                                iRet = core_itf.RegisterProduct(CSIPM.ePCU_REG_TRIGGER.ePCU_REG_TRIGGER_APPSTARTUP, null, IntPtr.Zero);
                                if (iRet != 0)
                                {
                                    System.Diagnostics.Debug.WriteLine("RegisterProduct() failed", iRet.ToString());
                                }
                                iRet = MsSys_itf.ResumePendingInstalls(CSIPM.ePCU_AppRunTimeEvent.ePCULaunch, IntPtr.Zero);
                                if (iRet != 0)
                                {
                                    System.Diagnostics.Debug.WriteLine("ResumePendingInstalls() failed", iRet.ToString());
                                }
                                iRet = MsSys_itf.InvokePushMessage(CSIPM.ePCU_AppRunTimeEvent.ePCULaunch, CSIPM.eIPM_PUSH_MSG_INVOKE.eIPM_PUSH_MSG_INVOKE_POPUP_ONLY, IntPtr.Zero);
                                if (iRet != 0)
                                {
                                    System.Diagnostics.Debug.WriteLine("InvokePushMessage() failed", iRet.ToString());
                                }
                            }
                        }
                    }
                }
            }


        }

        /// <summary>
        /// This is a no-op when msg is null. Otherwise it sends the close popup, resumes installs
        /// for the close event and releases the system. Nulling both fields makes repeated calls
        /// harmless and turns Upgrade and Register into no-ops afterwards.
        /// </summary>
        public static void Destory_ICPU1()
        {
            if (msg != null)
            {
                CSIPM.ePCU_FUNCTIONS_RETURN iRet = CSIPM.ePCU_FUNCTIONS_RETURN.ePCU_ErrorUnknown;
                iRet = msg.InvokePushMessage(CSIPM.ePCU_AppRunTimeEvent.ePCUClose, CSIPM.eIPM_PUSH_MSG_INVOKE.eIPM_PUSH_MSG_INVOKE_POPUP_ONLY, IntPtr.Zero);
                if (iRet != 0)
                {
                    System.Diagnostics.Debug.WriteLine("InvokePushMessage() failed", iRet.ToString());
                }
                iRet = msg.ResumePendingInstalls(CSIPM.ePCU_AppRunTimeEvent.ePCUClose, IntPtr.Zero);
                if (iRet != 0)
                {
                    System.Diagnostics.Debug.WriteLine("ResumePendingInstalls() failed", iRet.ToString());
                }

                msg.Release(false);

                msg = null;
                ipcuCore = null;
            }

        }


        /// <summary>
        /// A single callback instance is handed to SetCallback; every one of its handlers returns
        /// false or does nothing.
        /// </summary>
        private static CMsgCallback callBack = new CMsgCallback();
        /// <summary>
        /// msg is public and null until Init_ICPU1 runs; Destory_ICPU1 resets it to null.
        /// </summary>
        public static CSIPM.IMessagingSystem msg = null;  
        public static CSIPM.IPCUCore ipcuCore = null;   

        /// <summary>
        /// Clears the read-only flag on every file in the whole tree and on the root folder, but
        /// not on subfolders. A missing folder makes GetFiles throw DirectoryNotFoundException.
        /// </summary>
        public static void RemoveDirectoryReadonly(string targetThemeFolder)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(targetThemeFolder);
            foreach (var file in dirInfo.GetFiles("*", SearchOption.AllDirectories))
                if ((file.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    file.Attributes &= ~FileAttributes.ReadOnly;
            if ((dirInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                dirInfo.Attributes &= ~FileAttributes.ReadOnly;
        }


        /// <summary>
        /// Maps the installed locale id (or the given one) to the three-letter language code.
        /// </summary>
        /// <param name="installedLanNumber"></param>
        /// <returns></returns>
        public static string GetInstalledAppLanguage(string installedLanNumber = "")
        {
            int localeId = 0;
            bool bFound = false;
            // A non-numeric string falls back to the registry locale, and so does null, because
            // null != "" and int.TryParse(null) returns false. For example "abc" and "" both use
            // GetInstalledAppLocalID.
            if (installedLanNumber != "")
            {
                bFound = int.TryParse(installedLanNumber, out localeId);
                if (!bFound)
                {
                    localeId = UtilityFunction.GetInstalledAppLocalID();
                }
            }
            else
            {
                localeId = UtilityFunction.GetInstalledAppLocalID();
            }



            string appLanguage = "ENU";
            // Both full locale ids and bare primary-language ids are accepted; for example 1036
            // and 12 both give "FRA". Danish, Traditional Chinese and Simplified Chinese match
            // only their full ids, and anything else, 1033 included, gives "ENU".
            switch (localeId)
            {
                case 1030:
                    appLanguage = "DAN";
                    break;

                case 1031:
                case 7:
                    appLanguage = "DEU";
                    break;

                case 1040:
                case 16:
                    appLanguage = "ITA";
                    break;

                case 0x0C0A:
                case 10:
                    appLanguage = "ESN";
                    break;

                case 1041:
                case 17:
                    appLanguage = "JPN";
                    break;

                case 1043:
                case 19:
                    appLanguage = "NLD";
                    break;

                case 1035:
                case 11:
                    appLanguage = "FIN";
                    break;

                case 1036:
                case 0x0C:
                    appLanguage = "FRA";
                    break;

                case 1045:
                case 0x15:
                    appLanguage = "PLK";
                    break;

                case 1046:
                case 0x16:
                    appLanguage = "PTB";
                    break;

                case 1049:
                case 0x19:
                    appLanguage = "RUS";
                    break;

                case 1053:
                case 0x1D:
                    appLanguage = "SVE";
                    break;

                case 1028:
                    appLanguage = "CHT";
                    break;
                case 2052:
                    appLanguage = "CHS";
                    break;
                default:
                    appLanguage = "ENU";
                    break;
            }
            return appLanguage;
        }

        /// <summary>
        /// Maps only seven three-letter codes. Every other language, including DAN, PLK, PTB, RUS,
        /// SVE, CHS and CHT, becomes "EN". Japanese maps to "JP".
        /// </summary>
        public static string GetInstalledAppLanguageOfTwoLetters()
        {
            string strAppLan = "EN";
            string strAppPath = UtilityFunction.GetInstalledAppLanguage();
            switch (strAppPath)
            {
                case "FRA":
                    strAppLan = "FR";
                    break;
                case "ITA":
                    strAppLan = "IT";
                    break;
                case "DEU":
                    strAppLan = "DE";
                    break;
                case "ESN":
                    strAppLan = "ES";
                    break;
                case "JPN":
                    strAppLan = "JP";
                    break;
                case "NLD":
                    strAppLan = "NL";
                    break;
                case "FIN":
                    strAppLan = "FI";
                    break;
                default:
                    break;
            }
            return strAppLan;
        }

        /// <summary>
        /// Remote desktop session
        /// http://msdn.microsoft.com/en-us/library/aa380798(v=vs.85).aspx
        /// 
        /// Uses GetSystemMetrics(SM_REMOTESESSION) to see if the session is being viewed remotely.
        /// A nonzero result means the application is running in a remote session.
        /// 
        /// </summary>
        /// <returns></returns>
        public static bool IsRemoteDesktopConnection()
        {
            // GetSystemMetrics(SM_REMOTESESSION) is nonzero inside a Remote Desktop session, which
            // this reports as true.
            return (Win32Functions.GetSystemMetrics(Win32Constants.SystemMetric.SM_REMOTESESSION) !=
                0) ? true : false;
        }


        /// <summary>
        /// The destination is deleted first, with read-only flags cleared so that Directory.Delete
        /// can remove it, and it stays deleted even if extraction then fails. Only
        /// InvalidDataException, a corrupt archive, becomes false; other errors, such as a missing
        /// archive, propagate.
        /// </summary>
        public static Boolean ExtractZipToDirectory(String sourceArchiveFileName, String destinationDirectoryName)
        {
            if (Directory.Exists(destinationDirectoryName))
            {
                RemoveDirectoryReadonly(destinationDirectoryName);
                System.IO.Directory.Delete(destinationDirectoryName, true);
            }

            try
            {
                System.IO.Compression.ZipFile.ExtractToDirectory(sourceArchiveFileName, destinationDirectoryName);
            }
            catch (System.IO.InvalidDataException)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Returns false only when the source folder is missing. Existing target files are made
        /// writable and deleted first, so CopyTo can use overwrite=false. Subfolders are copied
        /// recursively only when copySubDirs is true, and the flag is passed down unchanged.
        /// </summary>
        public static Boolean DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);

            if (!dir.Exists)
            {
                return false;
            }
            DirectoryInfo[] dirs = dir.GetDirectories();

            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                string filePath = Path.Combine(destDirName, file.Name);

                if (System.IO.File.Exists(filePath))
                {
                    FileInfo fileInfo = new FileInfo(filePath);
                    if ((fileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        fileInfo.Attributes = fileInfo.Attributes & ~FileAttributes.ReadOnly;
                    System.IO.File.Delete(filePath);
                }

                file.CopyTo(filePath, false);
            }

            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    string temppath = Path.Combine(destDirName, subdir.Name);
                    DirectoryCopy(subdir.FullName, temppath, copySubDirs);
                }
            }
            return true;
        }


        /// <summary>
        /// A missing file is silently ignored.
        /// </summary>
        public static void RemoveFileReadonly(string file)
        {
            if (File.Exists(file))
            {
                FileInfo fileInfo = new FileInfo(file);
                if ((fileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    fileInfo.Attributes &= ~FileAttributes.ReadOnly;
            }
        }

        /// <summary>
        /// Falls back to 0x0409 when the Install key cannot be opened. The native view is chosen
        /// for the OS bitness, and the "Language ID" value is cast straight to int, so it must be
        /// stored as a DWORD.
        /// </summary>
        private static String GetBraveRenLanguage()
        {
            string appLanguage = "ENU";

            int localeId = 0x0409;

            RegistryKey key = Microsoft.Win32.RegistryKey.OpenBaseKey(
                                        Microsoft.Win32.RegistryHive.LocalMachine,
                                        System.Environment.Is64BitOperatingSystem ?
                                        Microsoft.Win32.RegistryView.Registry64 : Microsoft.Win32.RegistryView.Registry32);

            if (key != null)
            {
                using (RegistryKey aviStudio19Install = key.OpenSubKey(UtilityFunction.Braveren_KEY + @"\Install"))
                {
                    if (aviStudio19Install != null)
                    {
                        localeId = (int)aviStudio19Install.GetValue("Language ID");
                    }
                }
            }


            if (localeId > 0)
            {
                // This table maps full locale ids only, unlike GetInstalledAppLanguage, and it
                // also covers Arabic, Czech, Greek, Korean, Norwegian and Romanian. Any id not
                // listed gives "ENU".
                switch (localeId)
                {
                    case 0x3801:
                        appLanguage = "ARA";
                        break;
                    case 0x0804:
                        appLanguage = "CHS";
                        break;
                    case 0x0404:
                        appLanguage = "CHT";
                        break;
                    case 0x0405:
                        appLanguage = "CSY";
                        break;
                    case 0x0406:
                        appLanguage = "DAN";
                        break;
                    case 0x0409:
                        appLanguage = "ENU";
                        break;
                    case 0x0407:
                        appLanguage = "DEU";
                        break;
                    case 0x0408:
                        appLanguage = "ELL";
                        break;
                    case 0x040A:
                        appLanguage = "ESN";
                        break;
                    case 0x040B:
                        appLanguage = "FIN";
                        break;
                    case 0x040C:
                        appLanguage = "FRA";
                        break;
                    case 0x0410:
                        appLanguage = "ITA";
                        break;
                    case 0x0411:
                        appLanguage = "JPN";
                        break;
                    case 0x0412:
                        appLanguage = "KOR";
                        break;
                    case 0x0413:
                        appLanguage = "NLD";
                        break;
                    case 0x0414:
                        appLanguage = "NOR";
                        break;
                    case 0x0415:
                        appLanguage = "PLK";
                        break;
                    case 0x0416:
                        appLanguage = "PTB";
                        break;
                    case 0x0418:
                        appLanguage = "ROM";
                        break;
                    case 0x0419:
                        appLanguage = "RUS";
                        break;
                    case 0x041D:
                        appLanguage = "SVE";
                        break;
                    default:
                        appLanguage = "ENU";
                        break;
                }
            }


            return appLanguage;
        }


        public static Boolean CFAHasActivateModule()
        {
            // Looks for the library next to the executing assembly, the same folder the DllImport
            // entries below load it from when found there.
            string strCFADll = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "FeatureActivate.dll");
            return File.Exists(strCFADll);
        }//end CFAHasActivateModule

        /// <summary>
        /// The native library is loaded on the first call, so a missing FeatureActivate.dll shows
        /// up as DllNotFoundException at the call site; CFAHasActivateModule lets callers check for
        /// the file first.
        /// </summary>
        [DllImport("FeatureActivate.dll", EntryPoint = "CFA_IsActivated", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern Boolean CFA_IsActivated(string pszProductCode, string pszProductName, string pszFeatureName, string pszCDKey, string pszLanguage, string pszActiveType);
        //Return Values
        //      Returns true if the feature or the product is already activated.

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct CFA_Message_Box_Info
        {
            public IntPtr hParent;
            public String pszPdtType;
            public String pszTitle;
        };

        [DllImport("FeatureActivate.dll", EntryPoint = "CFA_Activate", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern Boolean CFA_Activate(string pszProductCode, string pszproductName, string pszFeatureName, string pszCDKey, string pszLanguage, string pszActiveType, ref CFA_Message_Box_Info pMessageBoxInfo);

        /// <summary>
        /// Takes the product name, CD key and language from the feature dictionary, so the
        /// initializer must have run. The language string is parsed as a locale number; for example
        /// "1031" gives "DEU", and an empty value uses the installed locale.
        /// </summary>
        public static Boolean CFAIsBlurActivated()
        {
            string strBloyProName = featuresFromConfigfile["activate-bd-productname"] as String;
            string strCDkey = featuresFromConfigfile["bd-activate-key"] as String;
            string strLanguage = UtilityFunction.GetInstalledAppLanguage(featuresFromConfigfile["bd-activate-lan"] as string);
            string strProductCode = @"42";

            Boolean bActived = false;
            try
            {
                // Asks first whether the "Blu-ray Authoring" feature is activated, then whether
                // the whole product is (null feature name). Any exception, including a missing
                // library, leaves the result false.
                bActived = CFA_IsActivated(strProductCode, strBloyProName, "Blu-ray Authoring", strCDkey, strLanguage, "60");
                if (!bActived)
                    bActived = CFA_IsActivated(strProductCode, strBloyProName, null, strCDkey, strLanguage, "60");
            }
            catch (System.DllNotFoundException)
            {
            }
            catch (System.Exception)
            {
            }
            finally
            {
            }
            return bActived;
        }//end CFAIsBlurActivated


        /// <summary>
        /// Uses the same dictionary-derived arguments as CFAIsBlurActivated. The message box info
        /// tells the native call which window owns its dialogs and which title to show.
        /// </summary>
        public static Boolean ActivateBlurForProduct(IntPtr ownerWindow, String appTitle)
        {
            string strBloyProName = featuresFromConfigfile["activate-bd-productname"] as String;
            string strCDkey = featuresFromConfigfile["bd-activate-key"] as String;
            string strLanguage = UtilityFunction.GetInstalledAppLanguage(featuresFromConfigfile["bd-activate-lan"] as string);
            string strProductCode = @"42";
            CFA_Message_Box_Info msgBoxInfo = new CFA_Message_Box_Info();
            msgBoxInfo.hParent = ownerWindow;
            msgBoxInfo.pszPdtType = "editing";
            msgBoxInfo.pszTitle = appTitle;


            Boolean bResult = false;

            try
            {
                // A missing library returns false, but every other exception is rethrown to the
                // caller, unlike the status check, which swallows everything.
                bResult = CFA_Activate(strProductCode, strBloyProName, "Blu-ray Authoring", strCDkey, strLanguage, "60", ref msgBoxInfo);
            }
            catch (System.DllNotFoundException)
            {
                return false;
            }
            catch (System.Exception e)
            {
                throw e;
            }

            return bResult;
        }//end ActivateBlurForProduct


        /// <summary>
        /// The direct unbox throws KeyNotFoundException if the key is absent and
        /// NullReferenceException if the initializer has not run.
        /// </summary>
        public static Boolean ShowActivateBlurayMenuItem()
        {
            Boolean bShowActivateBlurayMenuItem = (Boolean)featuresFromConfigfile["show-activate-blur-menuitem"];
            return bShowActivateBlurayMenuItem;
        }//end ShowActivateBlurayMenuItem


        /// <summary>
        /// Neither all-defaults branch adds "Hide-Chapter", so this lookup needs the certificate
        /// path to have run.
        /// </summary>
        public static Boolean HideChapter()
        {
            bool hasHideChapter = (bool)featuresFromConfigfile["Hide-Chapter"];
            return hasHideChapter;
        }//end HideChapter


        /// <summary>
        /// When true, BDProjectEnabled returns true without consulting the activation library or
        /// the registry.
        /// </summary>
        public static Boolean EnableBlurayAuthoringAlways()
        {
            bool byPlusVersion = (bool)featuresFromConfigfile["bluray-authoring-all-enabled"];
            return byPlusVersion;
        }//end EnableBlurayAuthoringAlways


        /// <summary>
        /// OpenSubKey with writable=true does not create the key, so nothing is saved unless the
        /// Paths key already exists. On a 64-bit OS the 64-bit view is tried first and the 32-bit
        /// view only if that key could not be opened; a failure is silent.
        /// </summary>
        public static void SaveProjectFileFullPathToRegistry(string projectFileName)
        {
            if (Environment.Is64BitOperatingSystem)
            {
                RegistryKey hkeyCurrentUser = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                bool bSaved = false;
                if (hkeyCurrentUser != null)
                {
                    using (RegistryKey key = hkeyCurrentUser.OpenSubKey(@"Software\Valletra\MyDVD\MyDVD\Paths", true))
                    {
                        if (key != null)
                        {
                            key.SetValue("LastOpenProject", projectFileName);
                            bSaved = true;
                        }
                    }
                }

                if (!bSaved)
                {
                    hkeyCurrentUser = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);
                    if (hkeyCurrentUser != null)
                    {
                        using (RegistryKey key = hkeyCurrentUser.OpenSubKey(@"Software\Valletra\MyDVD\MyDVD\Paths", true))
                        {
                            if (key != null)
                            {
                                key.SetValue("LastOpenProject", projectFileName);
                            }
                        }
                    }
                }
            }
            else
            {
                RegistryKey hkeyCurrentUser = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);
                if (hkeyCurrentUser != null)
                {
                    using (RegistryKey key = hkeyCurrentUser.OpenSubKey(@"Software\Valletra\MyDVD\MyDVD\Paths", true))
                    {
                        if (key != null)
                        {
                            key.SetValue("LastOpenProject", projectFileName);
                        }
                    }
                }
            }
        }//end SaveProjectFileFullPathToRegistry


        /// <summary>
        /// Returns a new dictionary, so callers can change it without affecting the shared
        /// features. Each value is unboxed directly, which throws if the initializer has not filled
        /// all four keys.
        /// </summary>
        public static Dictionary<string, bool> CheckAllowedProjectTypesFromConfiguraionFile()
        {
            Dictionary<string, bool> projectTypes = new Dictionary<string, bool>(4);
            projectTypes.Add("dvd-project", (bool)featuresFromConfigfile["dvd-project"]);
            projectTypes.Add("avchd-project", (bool)featuresFromConfigfile["avchd-project"]);
            projectTypes.Add("bd-project", (bool)featuresFromConfigfile["bd-project"]);
            projectTypes.Add("uhdbd-project", (bool)featuresFromConfigfile["uhdbd-project"]);
            return projectTypes;
        }//end CheckAllowedProjectTypesFromConfiguraionFile


        /// <summary>
        /// Wraps the single stored name in a new dictionary keyed "product-name".
        /// </summary>
        public static IDictionary<string, string> GetProductNameFromConfigurationFile()
        {
            Dictionary<string, string> productName = new Dictionary<string, string>(1);
            productName.Add("product-name", featuresFromConfigfile["product-name"] as String);
            return productName;
        }//end GetProductNameFromConfigurationFile


        /// <summary>
        /// Same copy-out pattern as the project types, with two entries. "register-allowed"
        /// reflects the adjustment made at the end of the initializer.
        /// </summary>
        public static Dictionary<string, bool> CheckUpgradeAndRegisterAllowedFromConfiguraionFile()
        {
            Dictionary<string, bool> allowed = new Dictionary<string, bool>(3);
            allowed.Add("register-allowed", (bool)featuresFromConfigfile["register-allowed"]);
            allowed.Add("upgrade-allowed", (bool)featuresFromConfigfile["upgrade-allowed"]);
            return allowed;
        }//end CheckUpgradeAndRegisterAllowedFromConfiguraionFile


        /// <summary>
        /// Checks run in order: the always-enabled flag; then, if the activation library exists,
        /// its answer; then, if still false, whether "vsp-bd-enabled" was recorded. For example,
        /// with no library but a found check file, the result is true. A null dictionary or a
        /// missing library gives false.
        /// </summary>
        public static Boolean BDProjectEnabled()
        {
            Boolean bdFeatureEnabled = false;
            try
            {
                if (EnableBlurayAuthoringAlways())
                {
                    bdFeatureEnabled = true;
                }
                else
                {
                    if (CFAHasActivateModule())
                    {
                        bdFeatureEnabled = CFAIsBlurActivated();
                    }
                    if (bdFeatureEnabled == false)
                    {
                        bdFeatureEnabled = featuresFromConfigfile.ContainsKey("vsp-bd-enabled");//  VSP_Install_RegKey  HKEY_LOCAL_MACHINE\Software\Sonic\ImageStudio\3.0  Path => VSP_CheckBDFile = CMFSRemux_CLIP21.dll (.\Software\VSP\ImageStudio\3.0\Bin\CMFSRemux_CLIP21.dll)
                    }
                }
            }
            catch (NullReferenceException)
            {
            }
            catch (DllNotFoundException)
            {
            }
            return bdFeatureEnabled;
        }//end BDProjectEnabled

        public static Boolean IsWin8OrLater()
        {
            // Windows 8 reports version 6.2, so any 6.x with minor version at least 2, or any
            // major version above 6, counts.
            if (System.Environment.OSVersion.Platform == PlatformID.Win32NT
                && (System.Environment.OSVersion.Version.Major > 6
                || (System.Environment.OSVersion.Version.Major == 6 &&
                System.Environment.OSVersion.Version.Minor >= 2)))
            {
                return true;
            }
            return false;
        }//end IsWin8OrLater

        /// <summary>
        /// Returns true when the key is absent. It returns false only when the key exists but has
        /// no "CyrofenReg" value.
        /// </summary>
        private static bool AppHasBeenRegister()
        {
            // Starts as true so that a missing key counts as registered; only an existing key
            // without the value yields false.
            bool bResgistered = true;
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Valletra\MyDVD\1.0"))
            {
                if (key != null)
                {
                    bResgistered = key.GetValue("CyrofenReg") != null;
                }
            }
            return bResgistered;
        }


        /// <summary>
        /// A missing key yields 0x0409 (1033). Otherwise the value is cast straight to int, so it
        /// must be stored as a DWORD.
        /// </summary>
        public static int GetInstalledAppLocalID()
        {
            using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(UtilityFunction.LCID_KEY))
            {
                if (key != null)
                {
                    int id = (int)key.GetValue("Current_Language_ID");
                    return id;
                }
                else
                {
                    return 0x0409;
                }
            }
        }//end GetInstalledAppLocalID


        /// <summary>
        /// To avoid current system language folder is not there in file system. so use first installed lang folder.
        /// </summary>
        /// <returns></returns>
        public static int GetFirstInstalledAvaiAppLocalID()
        {
            // Looks for <exe folder>\Resources\Shared\Locale\<id>. If that folder is missing, it
            // takes the first subfolder Directory.GetDirectories returns and parses its name. A
            // non-numeric name gives 0x0409, and no subfolders at all keeps the registry id. A
            // missing Locale folder makes GetDirectories throw.
            int localeID = GetInstalledAppLocalID();

            //create exe path
            string currentExeFolder = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            string activeYesStudioRootPath = Path.Combine(currentExeFolder, RESOURCE_FOLDER);

            //create current system locale path from file system.
            String systemLangPath = Path.Combine(activeYesStudioRootPath, localeID.ToString());
            if (!Directory.Exists(systemLangPath))
            {
                string[] directories = Directory.GetDirectories(activeYesStudioRootPath);
                if (directories != null && directories.Count() > 0)
                {
                    string firstDir = directories.FirstOrDefault();
                    // GetFileNameWithoutExtension returns the last path segment, so
                    // "...\Locale\1036" yields "1036".
                    string directoryName = Path.GetFileNameWithoutExtension(firstDir);
                    if (!int.TryParse(directoryName, out localeID))
                    {
                        localeID = 0x0409;
                    }
                }
            }

            return localeID;
        }//end GetFirstInstalledAvaiAppLocalID


        public static string TranslateCultureNameFromLCID(int lcid)
        {
            string localeLanguage = "en-US";
            // Mixes bare primary-language ids, which give neutral names such as 12 giving "fr",
            // with full ids, which give specific cultures such as 1036 giving "fr-FR". Some
            // primary ids, such as 7 or 10, are not listed and fall to "en-US".
            switch (lcid)
            {
                case 1029: localeLanguage = "cs"; break;
                case 1030: localeLanguage = "da"; break;
                case 1031: localeLanguage = "de-DE"; break;
                case 3082: localeLanguage = "es-ES"; break;
                case 1034: localeLanguage = "es"; break;
                case 11: localeLanguage = "fi"; break;
                case 1035: localeLanguage = "fi-FI"; break;
                case 12: localeLanguage = "fr"; break;
                case 1036: localeLanguage = "fr-FR"; break;
                case 16: localeLanguage = "it"; break;
                case 1040: localeLanguage = "it-IT"; break;
                case 17: localeLanguage = "ja"; break;
                case 1041: localeLanguage = "ja-JP"; break;
                case 19: localeLanguage = "nl"; break;
                case 1043: localeLanguage = "nl-NL"; break;
                case 21: localeLanguage = "pl"; break;
                case 1045: localeLanguage = "pl-PL"; break;
                case 22: localeLanguage = "pt"; break;
                case 1046: localeLanguage = "pt-BR"; break;
                case 25: localeLanguage = "ru"; break;
                case 1049: localeLanguage = "ru-RU"; break;
                case 29: localeLanguage = "sv"; break;
                case 1053: localeLanguage = "sv-SE"; break;
                case 1028: localeLanguage = "zh-TW"; break;
                case 2052: localeLanguage = "zh-CN"; break;
                default: localeLanguage = "en-US"; break;

            }
            return localeLanguage;
        }//end TranslateCultureNameFromLCID

        /// <summary>
        /// Null or empty input returns an empty string, not a culture. Any other unlisted code, for
        /// example "KOR" or "ARA" from GetBraveRenLanguage, becomes "en-us". The output casing
        /// varies between entries.
        /// </summary>
        public static string TranslateLangToCulture(string lang)
        {
            string localeLanguage = string.Empty;
            if (!string.IsNullOrEmpty(lang))
            {
                if (lang == "ENU")
                {
                    localeLanguage = "en-us";
                }
                else if (lang == "CHS")
                {
                    localeLanguage = "zh";
                }
                else if (lang == "CSY")
                {
                    localeLanguage = "cs-CZ";
                }
                else if (lang == "CHT")
                {
                    localeLanguage = "zh-tw";
                }
                else if (lang == "DAN")
                {
                    localeLanguage = "da-DK";
                }
                else if (lang == "DEU")
                {
                    localeLanguage = "de-DE";
                }
                else if (lang == "ESN")
                {
                    localeLanguage = "es-ES";
                }
                else if (lang == "FIN")
                {
                    localeLanguage = "fi-FI";
                }
                else if (lang == "FRA")
                {
                    localeLanguage = "fr-fr";
                }
                else if (lang == "ITA")
                {
                    localeLanguage = "it-IT";
                }
                else if (lang == "JPN")
                {
                    localeLanguage = "ja-JP";
                }
                else if (lang == "NLD")
                {
                    localeLanguage = "nl-NL";
                }
                else if (lang == "PLK")
                {
                    localeLanguage = "pl-PL";
                }
                else if (lang == "PTB")
                {
                    localeLanguage = "pt-BR";
                }
                else if (lang == "RUS")
                {
                    localeLanguage = "ru-RU";
                }
                else if (lang == "SVE")
                {
                    localeLanguage = "sv-SE";
                }
                else
                {
                    localeLanguage = "en-us";
                }
            }

            return localeLanguage;
        }//end TranslateLangToCulture

        public static IntPtr GetAppWndHWnd()
        {
            // Needs a running WPF Application with a MainWindow; the handle is IntPtr.Zero until
            // that window's native source exists.
            WindowInteropHelper windowInterop = new WindowInteropHelper(System.Windows.Application.Current.MainWindow);
            return windowInterop.Handle;
        }


        /// <summary>
        /// The path must be absolute because the Uri is built with UriKind.Absolute. A missing file
        /// returns null instead of throwing.
        /// </summary>
        public static ImageSource GetOriginalImageSourceByPath(String path)
        {
            if (File.Exists(path))
            {
                var imgsrc = new BitmapImage();
                imgsrc.BeginInit();
                imgsrc.CacheOption = BitmapCacheOption.Default;
                imgsrc.UriSource = new Uri(path, UriKind.Absolute);
                imgsrc.EndInit();
                return imgsrc;
            }
            return null;
        }//end GetOriginalImageSourceByPath


        /// <summary>
        /// Returns the shell's large thumbnail rather than the full image, so any file type the
        /// shell can preview works, not only bitmaps.
        /// </summary>
        public static ImageSource GetImageSourceByPath(String path)
        {
            if (File.Exists(path))
            {
                ShellFile shellFile = ShellFile.FromFilePath(path);
                if (shellFile != null)
                    return shellFile.Thumbnail.LargeBitmapSource;
            }
            return null;
        }//end GetImageSourceByPath


        public static ImageSource GrabWindowBitmapToSource(IntPtr hWnd, double aspectRatio)
        {
            Win32Functions.Rect wndRect = new Win32Functions.Rect();
            Win32Functions.GetWindowRect(hWnd, ref wndRect); //  RECT
            // GetWindowRect gives screen coordinates, so the size is right minus left and bottom
            // minus top, including any window frame.
            int iWidth = wndRect.right - wndRect.left;
            int iHeight = wndRect.bottom - wndRect.top;

            System.Drawing.Bitmap altImage = TabbedThumbnailScreenCapture.GrabWindowBitmap(hWnd, new System.Drawing.Size(iWidth, iHeight));
            int finalWidth = iWidth;
            if (aspectRatio > 0)
            {
                // Crops a centred strip of the given aspect ratio. For example, 1280x720 with a
                // ratio of 4/3 gives a width of 960 and an offset of 160. The offset is taken
                // before the width is clamped; with a ratio of 2.0 the width is 1440 and the
                // offset -80, so it becomes 1280 starting at x 0.
                finalWidth = (int)(iHeight * aspectRatio);
                int offsetX = (int)(((double)iWidth - (double)finalWidth) * 0.5);
                if (finalWidth > iWidth)
                {
                    finalWidth = iWidth;
                }
                System.Drawing.Rectangle rect = new System.Drawing.Rectangle(offsetX > 0 ? offsetX : 0, 0, finalWidth, iHeight);
                System.Drawing.Bitmap croppedImage = altImage.Clone(rect, System.Drawing.Imaging.PixelFormat.DontCare);
                // The full capture is disposed once the crop exists, and the variable then refers
                // to the cropped copy, which the finally block disposes.
                altImage.Dispose();
                altImage = croppedImage;
            }
            // GetHbitmap creates a GDI handle that the garbage collector does not free; the
            // finally block deletes it whether or not the conversion succeeds.
            IntPtr hBitmap = altImage.GetHbitmap();
            ImageSource imgSource;
            try
            {
                imgSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap,
                    IntPtr.Zero,
                    Int32Rect.Empty,
                    BitmapSizeOptions.FromWidthAndHeight(finalWidth, iHeight));
            }
            finally
            {
                DeleteObject(hBitmap);
                altImage.Dispose();
            }
            return imgSource;
        }//end GrabWindowBitmapToSource


        /// <summary>
        /// Set audio volume
        /// </summary>
        /// <param name="handler"></param>
        public static void DecVolume(IntPtr handler)
        {
            // Sends the volume-down app command with the same handle as both target and source
            // window; the result depends on that window or the system handling WM_APPCOMMAND.
            SendMessageW(handler, WM_APPCOMMAND, handler, (IntPtr)APPCOMMAND_VOLUME_DOWN);
        }

        public static void IncVolume(IntPtr handler)
        {
            // Same as DecVolume but with the volume-up command in the high word of lParam.
            SendMessageW(handler, WM_APPCOMMAND, handler, (IntPtr)APPCOMMAND_VOLUME_UP);
        }


        public static ulong GetFileSize(string path)
        {
            // Reads the shell's System.Size property in bytes. The result is 0 only when
            // FromFilePath returns null.
            ShellFile shellFile = ShellFile.FromFilePath(path);
            if (shellFile != null)
                return (shellFile.Properties.System.Size.Value.Value);
            return 0;
        }//end GetFileSize


        /// <summary>
        /// Combines the theme root path and the theme name into a .dmsd theme file path.
        /// </summary>
        /// <param name="themeRootPath"></param>
        /// <param name="themeName"></param>
        /// <returns></returns>
        public static string CombineDVDThemePath(String themeRootPath, String themeName)
        {
            String targetThemeFullPath = Path.Combine(themeRootPath, themeName);
            // ChangeExtension replaces any extension the name already has; for example "Classic"
            // and "Classic.dmsd" both become "Classic.dmsd", but "My.Theme" becomes "My.dmsd".
            targetThemeFullPath = Path.ChangeExtension(targetThemeFullPath, ".dmsd");
            return targetThemeFullPath;
        }

        public static string CominbeDVDThemePathFromAppRoot(String appRootPath, Boolean is16x9 = true, String themeName = null)
        {
            bool bResult = false;
            String settingPath = String.Empty;
            String targetPath = String.Empty;
            // The folder named by the AppDataContent value is used only if it exists on disk;
            // otherwise the path is built under appRootPath. For example, with is16x9 false and no
            // key, the result is "<root>\Content\DVD\4x3\Themes\".
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Valletra\MYDVD\MyDVD\Paths");
            if (key != null)
            {
                settingPath = key.GetValue("AppDataContent") as String;
                if (!String.IsNullOrEmpty(settingPath))
                    bResult = Directory.Exists(settingPath);
            }

            if (bResult == true)
                targetPath = Path.Combine(settingPath, String.Format("DVD\\{0}\\Themes\\", is16x9 == true ? "16x9" : "4x3"));
            else
                targetPath = Path.Combine(appRootPath, String.Format("Content\\DVD\\{0}\\Themes\\", is16x9 == true ? "16x9" : "4x3"));

            // Without a theme name the caller receives the Themes folder itself, with its trailing
            // backslash.
            if (!String.IsNullOrEmpty(themeName))
            {
                targetPath = CombineDVDThemePath(targetPath, themeName);
            }
            return targetPath;
        }

        public static Boolean isVideoFile(String file)
        {
            // Lower-cases the extension and looks for it as a substring of the joined list, so the
            // answer depends on the initializer having removed disabled types. For example,
            // "clip.MP4" gives ".mp4", which matches only while the MP4 demuxer exists.
            String fileExtension = Path.GetExtension(file).ToLower();
            return FileType_OfVideoFile.IndexOf(fileExtension) >= 0;
        }

        public static String FileTypeOf_GetVideoFileExtensionForOpenfileDialog(String fileFmt, String allFileFmt)
        {
            // Builds an OpenFileDialog filter of alternating description|pattern pairs. fileFmt
            // should contain {0}, which receives the bare extension. Each per-type entry ends with
            // '|' so the next one joins correctly.
            StringBuilder stbSupportedFileTypes = new StringBuilder();

            if (_bMp4Enabled)
            {
                stbSupportedFileTypes.AppendFormat(fileFmt, "mp4").Append("|*.mp4|");

            }

            if (_bMpgEnabled)
            {
                stbSupportedFileTypes.AppendFormat(fileFmt, "mpg").Append("|*.mpg|");
                stbSupportedFileTypes.AppendFormat(fileFmt, "mpeg2").Append("|*.mpeg2|");

            }

            if (_bM2tsEnabled)
            {
                stbSupportedFileTypes.AppendFormat(fileFmt, "m2ts").Append("|*.m2ts|");
                stbSupportedFileTypes.AppendFormat(fileFmt, "mts").Append("|*.mts|");

            }
            stbSupportedFileTypes.AppendFormat(fileFmt, "avi").Append("|*.avi|");
            stbSupportedFileTypes.AppendFormat(fileFmt, "wmv").Append("|*.wmv|");
            stbSupportedFileTypes.AppendFormat(fileFmt, "mov").Append("|*.mov|");
            stbSupportedFileTypes.AppendFormat(fileFmt, "asf").Append("|*.asf|");
            stbSupportedFileTypes.AppendFormat(fileFmt, "3gp").Append("|*.3gp|");

            // With all flags off the combined entry is "*.avi;*.wmv;*.mov;*.asf;*.3gp". Enabled
            // types are added at the front, the last one checked ending up first, so with all
            // three flags on it starts "*.m2ts;*.mts;*.mpg;".
            string strAllExtension = "*.avi;*.wmv;*.mov;*.asf;*.3gp";
            if (_bMp4Enabled)
            {
                strAllExtension = "*.mp4;" + strAllExtension;
            }
            if (_bMpgEnabled)
            {
                strAllExtension = "*.mpg;*.mpeg2;*.mpeg;" + strAllExtension;
            }
            if (_bM2tsEnabled)
            {
                strAllExtension = "*.m2ts;*.mts;" + strAllExtension;
            }
            strAllExtension = "|" + strAllExtension;
            // allFileFmt goes through AppendFormat with no arguments, so it must not contain {n}
            // placeholders. The leading '|' added above separates its text from the pattern list.
            stbSupportedFileTypes.AppendFormat(allFileFmt).Append(strAllExtension);
            return stbSupportedFileTypes.ToString();
        }

        public static String FileTypeOf_GetPhotoFileExtensionForOpenfileDialog(String fileFmt)
        {
            StringBuilder stbSupportedFileTypes = new StringBuilder();
            // Produces one description|pattern pair; the pattern list here is fixed and does not
            // depend on the codec flags.
            stbSupportedFileTypes.AppendFormat(fileFmt, "photo").Append("|*.png;*.jpg;*.gif;*.bmp");

            return stbSupportedFileTypes.ToString();
        }

        public static String FileTypeOf_GetAudioFileExtensionForOpenfileDialog(String fileFmt, String allFileFmt)
        {
            StringBuilder stbSupportedFileTypes = new StringBuilder();
            // The combined audio entry comes first, so it is the dialog's default filter. As in
            // the video filter, allFileFmt is formatted with no arguments.
            stbSupportedFileTypes.AppendFormat(allFileFmt).Append("(*.mp3;*.wav)|*.mp3;*.wav|");
            stbSupportedFileTypes.AppendFormat(fileFmt, "Mp3").Append("(*.mp3)|*.mp3|");
            stbSupportedFileTypes.AppendFormat(fileFmt, "Wave").Append("(*.wav)|*.wav");

            return stbSupportedFileTypes.ToString();
        }

        public static String FileTypeOf_GetMediaFileExtensionForOpenfileDialog()
        {
            StringBuilder stbSupportedFileTypes = new StringBuilder();

            // The same list is used as both description and pattern. When M2TS is disabled the
            // list ends with a trailing ';'.
            stbSupportedFileTypes.Append("*.png;*.jpg;*.gif;*.bmp;");

            stbSupportedFileTypes.Append("*.avi;*.wmv;*.mov;*.asf;*.3gp;");
            if (_bMp4Enabled)
            {
                stbSupportedFileTypes.Append("*.mp4;");
            }
            if (_bMpgEnabled)
            {
                stbSupportedFileTypes.Append("*.mpg;*.mpeg2;*.mpeg;");
            }
            if (_bM2tsEnabled)
            {
                stbSupportedFileTypes.Append("*.m2ts;*.mts");
            }
            string strCvtFileExt = "media files(" + stbSupportedFileTypes.ToString() + ")|" + stbSupportedFileTypes.ToString();

            return strCvtFileExt;
        }

        #region feature flag
        /// <summary>
        /// The three flags start false and only the initializer sets them, only ever to true.
        /// Before it runs, the dialog filters list only the formats that need no optional demuxer.
        /// </summary>
        private static Boolean _bMp4Enabled = false;
        private static Boolean _bMpgEnabled = false;
        private static Boolean _bM2tsEnabled = false;
        #endregion

        public static Visual GetDescendantByType(Visual element, Type type)
        {
            // A null element, or a null child passed in by the recursion, returns null.
            if (element == null)
                return null;

            // Matches the exact runtime type only, not subclasses. The element itself is returned
            // before any child is examined.
            if (element.GetType() == type)
                return element;

            Visual foundElement = null;
            if (element is System.Windows.FrameworkElement)
            {
                (element as FrameworkElement).ApplyTemplate();
            }
            // Depth-first search that stops at the first match, so the result is the earliest
            // matching descendant in child order.
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(element); i++)
            {
                Visual visual = System.Windows.Media.VisualTreeHelper.GetChild(element, i) as Visual;
                foundElement = GetDescendantByType(visual, type);
                if (foundElement != null)
                {
                    break;
                }
            }

            return foundElement;
        }

        #region Change-based Event Model Example
        /// <summary>
        /// Implements the messaging callback interface with handlers that do nothing: each one
        /// either returns false or has an empty body.
        /// </summary>
        internal class CMsgCallback : CSIPM.IMessageCallback
        {        // Required method from callback interface
            public void OnMessageChanged(object MsgNode)
            {
            }

            public bool OnInvokeMessageArchive(IntPtr hwndParent)
            {
                return false;
            }

            public bool OnInvokeMessagePreferences(IntPtr hwndParent)
            {
                return false;
            }


            public bool OnPushMessageToBeDisplayed(
            string strMessageID, CSIPM.eIPM_PUSH_DISPLAY_TYPE eIPMPushDisplayType,
            int iWidth, int iHeight, bool bDonotShowMeOption, IntPtr hWndParent)
            {
                return false;
            }

            public void OnCloseWindow(String strParam)
            {
            }

            public bool OnCommandInvoked(string strCmdName, string strCmdArguments, string strMsgID, IntPtr pMsgWnd)
            {
                return false;
            }


            public bool OnOnlineFeatureChanged()
            {
                return false;
            }
        }
        #endregion
    }//end class
}
