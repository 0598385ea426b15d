/*
 * Collects static helpers and shared state for the editing application: it reads install values
 * such as the language ID from the registry, asks a licensing object (CPixie) for the edition and
 * serial number, and starts external helper executables with argument strings it builds itself. A
 * native welcome window is created from an init structure plus a managed callback, and that
 * callback rebuilds the static recent-file list from the Movie settings and returns it as JSON.
 * Execute3DTitle writes temporary input and settings files and hands a parameter struct to a
 * worker thread. That thread runs the title editor, disables every open window through the
 * dispatcher until the editor exits, reads back the saved titles and then invokes the caller's
 * callback. The remaining public static fields hold operator identifiers and flags that other code
 * reads and sets.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Xml;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.Pixie;
using Braveren.PixieService;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Microsoft.Win32;
using IPP = IPPCS.IPPAdapter;
namespace Braveren.RenroTia.ElromexTools
{
    /// <summary>
    /// This class is to store the JalreVia info, including path and product names.
    /// </summary>
    public partial class JalreVia
    {
        #region Functions that need access to internal variables
        /// Registry Path for RalveTia 25
        public static string JalreViaRegPath = @"Braveren\Studio 25";  // Braveren\Studio 25;
		/// Application name value for RalveTia
		public static string JalreViaAppName = @"RalveTia 25"; // RalveTia 25;
        /// Process name for the splash screen
        public static string JalreViaExeName = "Splash";  // Splash;
        /// Process name for RenroTia.exe
        public static string JalreViaNGExeName = "RenroTia";
        /// Registry "Studio Content" entry
        public static string JalreViaContentRegPath = @"Braveren\Studio Content 25";

        /// <summary>
        /// The object id of the multi camera sequence.
        /// </summary>
        public static Braveren.TaltaNia.ID MultiCameraSequenceObjectId;

        /// <summary>
        /// The current video format.
        /// </summary>
        public static Braveren.TaltaNia.VideoFormat VideoFormat;

        /// <summary>
        /// Connection flags of InternetGetConnectedState.
        /// </summary>
        private const int INTERNET_CONNECTION_MODEM = 1;
        /// <summary>
        /// The two flags are separate bits that IsLocalConnection tests one at a time, so a flags
        /// value holding both, such as 3, already passes the modem test.
        /// </summary>
        private const int INTERNET_CONNECTION_LAN = 2;

        /// <summary>
        /// Expand a symbolic path and convert it to a Windows path.
        /// </summary>
        /// <param name="settings">The settings store</param>
        /// <param name="symPath">The symbolic path</param>
        /// <param name="dir">The expanded path</param>
        /// <returns>true if the path could be expanded</returns>
        public static bool RestoreSymbolicPath(ISettings settings, string symPath, out string dir)
        {
            // ExpandSymbolicPath yields null when the symbolic path cannot be expanded; dir is
            // then left null and false is returned, so callers must check the result before using
            // dir.
            dir = settings.ExpandSymbolicPath(symPath);
            if (dir == null)
            {
                return false;
            }

            // Every forward slash becomes a backslash and nothing else changes; for example an
            // expansion of D:/Media/Clips returns D:\Media\Clips together with true.
            dir = dir.Replace('/', '\\');
            return true;
        }

        /// <summary>
        /// Pattern match.
        /// </summary>
        /// <param name="str">string</param>
        /// <returns>bool</returns>
        private static bool IsStringSafeForExec(ref string str)
        {
            // The pattern is anchored at both ends and needs one or more characters, each an ASCII
            // letter, a digit, a space, a dot, an underscore or a hyphen; clr passes, while a
            // single quote, backslash, slash or ampersand anywhere makes the whole string fail.
            // The ref string is only read, never changed.
            Regex regex = new Regex(@"^[a-zA-Z0-9 ._-]+$");
            Match match = regex.Match(str);

            return match.Success;
        }

        /// <summary>
        /// Call Pinnacle Notification for start IPM.exe
        /// </summary>
        /// <param name="param">The notification type</param>
        public static void CallPinnacleNotification(PinnacleNotificationParam param)
        {
            // Both keys point at the same product subkey named by JalreViaRegPath; the
            // machine-wide hive is read first, and the per-user hive only as a fallback for the
            // Channel value.
            string localMachineKey = @"HKEY_LOCAL_MACHINE\Software\" + JalreViaRegPath;
            string currentUserKey = @"HKEY_CURRENT_USER\Software\" + JalreViaRegPath;
            IPixieHandler pixieHandler = PublicInterface.Get<IPixieHandler>();

            // Only the first two characters of GetLanguage2 are kept and lowered, so de-DE gives
            // de, ja-JP gives ja, CHS gives ch and ENU gives en; every value GetLanguage2 can
            // return has at least two characters, so Substring does not throw.
            string lang = JalreVia.GetLanguage2().Substring(0, 2).ToLower();
            // The handler's build number is sent as its ToString text in the -buildid argument.
            string buildId = pixieHandler.GetBuildNumber().ToString();
            // use absolute path
            string launcherFilePath = System.AppDomain.CurrentDomain.BaseDirectory + @"IPM\PinnacleNotifier.exe";
            // Registry.GetValue returns the given default, here an empty string, when the value is
            // absent from an existing key, and null when the key itself is absent; IsNullOrEmpty
            // treats both cases, and an empty stored value, as missing.
            string channel = (string)Registry.GetValue(localMachineKey, "Channel", string.Empty);
            if (string.IsNullOrEmpty(channel))
            {
                // The per-user lookup supplies clr as its own default, so a value absent under an
                // existing per-user key still yields a non-empty channel.
                channel = (string)Registry.GetValue(currentUserKey, "Channel", "clr");
            }

            ProcessStartInfo info = new ProcessStartInfo();
            info.FileName = launcherFilePath;
            // With UseShellExecute the executable is started through the Windows shell rather than
            // created directly.
            info.UseShellExecute = true;

            // The serial number comes from the licensing object through GetSerialNumber and may be
            // empty; it becomes the -license value.
            string licenseInfo = GetSerialNumber();
            // The -apps value is always sent as an empty quoted argument.
            string apps = string.Empty;

            // protect to avoid command exection
            if (!IsStringSafeForExec(ref channel))
            {
                // set default value
                channel = "clr";
            }
            // The five values fill the quoted placeholders in order, giving text like -show
            // -license="..." -language="de" -apps="" -tracking="clr" -buildid="..."; only the
            // channel has gone through the character check, the other values are inserted as they
            // are.
            info.Arguments = string.Format( "-show" + 
                                            " -license=\"{0}\"" +
                                            " -language=\"{1}\"" +
                                            " -apps=\"{2}\"" +
                                            " -tracking=\"{3}\"" +
                                            " -buildid=\"{4}\""
                                          , licenseInfo, lang, apps, channel, buildId);

            // GetActiveWindow returns the active window attached to the calling thread's message
            // queue, or zero when that thread has none, in which case no -parentHWND argument is
            // added.
            IntPtr hmainWindow = GetActiveWindow();
            if (hmainWindow != IntPtr.Zero)
            {
                info.Arguments = info.Arguments + string.Format(" -parentHWND=0x{0:X}", hmainWindow);
            }

            // Only the logged copy has the serial number replaced by *** wherever it occurs; the
            // process still receives the real value. The empty check is needed because
            // String.Replace throws ArgumentException for an empty search string.
            string loggedArguments = string.IsNullOrEmpty(licenseInfo) ? info.Arguments : info.Arguments.Replace(licenseInfo, "***");
            ResDebug.wPrintf(RD.User, RD.Info, "IPM.exe arguments = " + loggedArguments + "\r\n");

            Process proc = new Process();
            proc.StartInfo = info;
            // The process is started and not awaited; its Process object is not kept, so the exit
            // code is never read.
            proc.Start();
        }

        /// <summary>
        /// Provide some interface to UI for notifying a message to server by call PSNotification.exe
        /// </summary>
        /// <param name="cmd">Request type</param>
        /// <param name="waitForExit">Wait for child process done</param>
        /// <param name="runAsAdmin">Run child process with admin permission</param>
        /// <returns>cmd result</returns>
        public static int runUpdateCommand(string cmd, bool waitForExit, bool runAsAdmin = false)
        {
            try
            {
                // The helper executable is looked up in the application's base directory, not in
                // the current working directory.
                string fullPath = AppDomain.CurrentDomain.BaseDirectory;
                fullPath += (@"PSNotification.exe" + " ");
                // The runas verb asks the shell to start the child elevated, which can show a
                // consent prompt; an empty verb uses the default open action.
                Process proc = Process.Start(new ProcessStartInfo()
                {
                    FileName = fullPath,
                    Arguments = cmd,
                    WindowStyle = ProcessWindowStyle.Minimized,
                    Verb = runAsAdmin ? "runas" : ""//otherwise it is "RunAs" with first letter capitalized 
                });

                // Only when waitForExit is set does the call block until the child ends and return
                // its exit code; otherwise it returns 0 as soon as the process has started.
                if (waitForExit)
                {
                    proc.WaitForExit();
                    return proc.ExitCode;
                }

                return 0;
            }
            catch
            {
            }

            // Any exception from starting or waiting, such as a missing executable or an elevation
            // request the user declines, is swallowed and also ends in 0, the same value as an
            // unawaited start.
            return 0;
        }

        /// <summary>
        /// Get the MultiCamCapture process name.
        /// </summary>
        /// <param name="name">Process name to be returned</param>
        /// <returns>true if success, false otherwise</returns>
        public static bool GetMultiCamCaptureName(ref string name)
        {
            // The name is a fixed string and the method returns true on every call; the ref
            // parameter is overwritten whatever it held.
            name = "MultiCamCapture";
            return true;
        }

        /// <summary>
        /// Get the MultiCam Capture install main path.
        /// </summary>
        /// <param name="mainPath">The mainpath result</param>
        /// <returns>true if success,false otherwise.</returns>
        public static bool GetMultiCamCaptureMainPath(ref string mainPath)
        {
            // The path is read from a machine-wide key; mainPath is assigned only on success, so
            // on false it keeps the caller's value.
            string regPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\Cyrofen\MultiCamCapture";

            object value = Microsoft.Win32.Registry.GetValue(regPath, "Main Path", null);
            // GetValue gives null when the key or the value is missing, and a non-string type such
            // as a DWORD fails the is check, so both cases return false.
            if (value != null && value is string)
            {
                mainPath = value as String;
                return true;
            }
            return false;
        }


        /// <summary>
        /// Get the window handle of process
        /// </summary>
        /// <param name="ProcessName">The name of process</param>
        /// <returns>The window handle</returns>
        public static IntPtr GetProcess(string ProcessName)
        {
            // The name is matched without the .exe extension and only the first matching process
            // is used; its MainWindowHandle is zero when that process has no main window, so a
            // running process without one counts as not found.
            Process[] p = Process.GetProcessesByName(ProcessName);
            if (p.Length != 0)
            {
                IntPtr ptr = p[0].MainWindowHandle;

                return ptr;
            }
            return IntPtr.Zero;
        }
        /// <summary>
        /// if MultiCam Capture is launched or not
        /// </summary>
        /// <returns>return true if MultiCam Capture is launched, return false if not.</returns>
        public static bool IsMCLiveCaptureLaunched()
        {
            string mpName = string.Empty; ;
            // GetMultiCamCaptureName always succeeds, so the result depends only on whether
            // GetProcess finds a process with a main window.
            if (!GetMultiCamCaptureName(ref mpName))
            {
                return false;
            }
            if (GetProcess(mpName) != System.IntPtr.Zero)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Show MultiCamCapture window if the MultiCamCpature is already started.
        /// </summary>
        public static void ShowMCLiveCaptureWindow()
        {
            string mpName = string.Empty; ;
            if (!GetMultiCamCaptureName(ref mpName))
            {
                return;
            }
            // Nothing happens when the process is not running or has no main window.
            IntPtr hwnd = GetProcess(mpName);
            if (hwnd != System.IntPtr.Zero)
            {
                // 1 is the Win32 SW_SHOWNORMAL command, which activates the window and restores it
                // if it is minimized or maximized; the return value is ignored.
                ShowWindow(hwnd, 1);
            }
        }

        #region Language
        /// <summary>
        /// Maps the installed language ID to a mixed set of codes: most languages give a culture
        /// name such as de-DE, but some give a three-letter code such as CHS, KOR or ENU. The
        /// fallback en-US covers a missing key or value, a stored value that is not a DWORD, and
        /// any ID without a case.
        /// </summary>
        public static string GetLanguage2()
        {
            string language = "en-US";

            // Get Language Information
            object languageValue = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\" + JalreViaRegPath + @"\Install", "Language ID", " ");
            // The default passed to GetValue is a one-space string, so a missing value fails the
            // is int test and the method keeps en-US; only a DWORD value arrives as int.
            if (languageValue != null && languageValue is int)
            {
                int languageID = (int)languageValue;
                switch (languageID)
                {
                    case (int)LANGID.LANG_CHS:
                        language = "CHS";
                        break;

                    case (int)LANGID.LANG_CHT:
                        language = "CHT";
                        break;

                    case (int)LANGID.LANG_CZE:
                        language = "cs-CZ";
                        break;

                    case (int)LANGID.LANG_DAN:
                        language = "da-DK";
                        break;

                    // The English ID itself gives ENU here, while unknown IDs and a missing value
                    // give en-US.
                    case (int)LANGID.LANG_ENU:
                        language = "ENU";
                        break;

                    case (int)LANGID.LANG_DEU:
                        language = "de-DE";
                        break;

                    case (int)LANGID.LANG_ELL:
                        language = "ELL";
                        break;

                    case (int)LANGID.LANG_ESN:
                        language = "es-ES";
                        break;

                    case (int)LANGID.LANG_FIN:
                        language = "fi-FI";
                        break;

                    case (int)LANGID.LANG_FRA:
                        language = "fr-FR";
                        break;

                    // This case is matched by its raw number rather than through the LANGID enum,
                    // and gives the three-letter form like the other non-culture entries.
                    case 14337: // Arabic (U.A.E.)
                        language = "ARA";
                        break;

                    case (int)LANGID.LANG_ITA:
                        language = "it-IT";
                        break;

                    case (int)LANGID.LANG_JPN:
                        language = "ja-JP";
                        break;

                    case (int)LANGID.LANG_KOR:
                        language = "KOR";
                        break;

                    case (int)LANGID.LANG_NLD:
                        language = "nl-NL";
                        break;

                    case (int)LANGID.LANG_NOR:
                        language = "NOR";
                        break;

                    case (int)LANGID.LANG_PLK:
                        language = "pl-PL";
                        break;

                    case (int)LANGID.LANG_PTB:
                        language = "PTB";
                        break;

                    case (int)LANGID.LANG_ROM:
                        language = "ROM";
                        break;

                    case (int)LANGID.LANG_RUS:
                        language = "ru-RU";
                        break;

                    case (int)LANGID.LANG_SVE:
                        language = "sv-SE";
                        break;

                    default:
                        language = "en-US";
                        break;
                }
            }

            return language;
        }

        /// <summary>
        /// Same registry lookup and case list as GetLanguage2, but mostly with short lowercase
        /// codes and en as default. Several entries differ from the first two letters of
        /// GetLanguage2: LANG_CZE gives cz here against cs-CZ there, and LANG_JPN gives jp against
        /// ja-JP, while CHS, KOR, PTB and others keep their uppercase three-letter form.
        /// </summary>
        public static string GetLanguage3()
        {
            string language = "en";

            // Get Language Information
            object languageValue = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\" + JalreViaRegPath + @"\Install", "Language ID", " ");
            // A missing value, or one that is not a DWORD, leaves en in place.
            if (languageValue != null && languageValue is int)
            {
                int languageID = (int)languageValue;
                switch (languageID)
                {
                    case (int)LANGID.LANG_CHS:
                        language = "CHS";
                        break;

                    case (int)LANGID.LANG_CHT:
                        language = "CHT";
                        break;

                    case (int)LANGID.LANG_CZE:
                        language = "cz";
                        break;

                    case (int)LANGID.LANG_DAN:
                        language = "da";
                        break;

                    case (int)LANGID.LANG_ENU:
                        language = "en";
                        break;

                    case (int)LANGID.LANG_DEU:
                        language = "de";
                        break;

                    case (int)LANGID.LANG_ELL:
                        language = "ELL";
                        break;

                    case (int)LANGID.LANG_ESN:
                        language = "es";
                        break;

                    case (int)LANGID.LANG_FIN:
                        language = "fi";
                        break;

                    case (int)LANGID.LANG_FRA:
                        language = "fr";
                        break;

                    case 14337: // Arabic (U.A.E.)
                        language = "ARA";
                        break;

                    case (int)LANGID.LANG_ITA:
                        language = "it";
                        break;

                    case (int)LANGID.LANG_JPN:
                        language = "jp";
                        break;

                    case (int)LANGID.LANG_KOR:
                        language = "KOR";
                        break;

                    case (int)LANGID.LANG_NLD:
                        language = "nl";
                        break;

                    case (int)LANGID.LANG_NOR:
                        language = "NOR";
                        break;

                    case (int)LANGID.LANG_PLK:
                        language = "pl";
                        break;

                    case (int)LANGID.LANG_PTB:
                        language = "PTB";
                        break;

                    case (int)LANGID.LANG_ROM:
                        language = "ROM";
                        break;

                    case (int)LANGID.LANG_RUS:
                        language = "ru";
                        break;

                    case (int)LANGID.LANG_SVE:
                        language = "sv";
                        break;

                    default:
                        language = "en";
                        break;
                }
            }

            return language;
        }

        /// <summary>
        /// Get the three-letter language code of the installed product.
        /// </summary>
        /// <returns></returns>
        public static string GetLanguage()
        {
            // Every case yields three uppercase letters, so the result always has three
            // characters; ENU is the result for a missing value, a non-DWORD value and any ID
            // without a case. GetIPPRegistration passes this code to the activation check.
            string language = "ENU";

            // Get Language Information
            object languageValue = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\" + JalreViaRegPath + @"\Install", "Language ID", " ");
            if (languageValue != null && languageValue is int)
            {
                int languageID = (int)languageValue;
                switch (languageID)
                {
                    case (int)LANGID.LANG_CHS:
                        language = "CHS";
                        break;

                    case (int)LANGID.LANG_CHT:
                        language = "CHT";
                        break;

                    case (int)LANGID.LANG_CZE:
                        language = "CSY";
                        break;

                    case (int)LANGID.LANG_DAN:
                        language = "DAN";
                        break;

                    case (int)LANGID.LANG_ENU:
                        language = "ENU";
                        break;

                    case (int)LANGID.LANG_DEU:
                        language = "DEU";
                        break;

                    case (int)LANGID.LANG_ELL:
                        language = "ELL";
                        break;

                    case (int)LANGID.LANG_ESN:
                        language = "ESN";
                        break;

                    case (int)LANGID.LANG_FIN:
                        language = "FIN";
                        break;

                    case (int)LANGID.LANG_FRA:
                        language = "FRA";
                        break;

                    case 14337: // Arabic (U.A.E.)
                        language = "ARA";
                        break;

                    case (int)LANGID.LANG_ITA:
                        language = "ITA";
                        break;

                    case (int)LANGID.LANG_JPN:
                        language = "JPN";
                        break;

                    case (int)LANGID.LANG_KOR:
                        language = "KOR";
                        break;

                    case (int)LANGID.LANG_NLD:
                        language = "NLD";
                        break;

                    case (int)LANGID.LANG_NOR:
                        language = "NOR";
                        break;

                    case (int)LANGID.LANG_PLK:
                        language = "PLK";
                        break;

                    case (int)LANGID.LANG_PTB:
                        language = "PTB";
                        break;

                    case (int)LANGID.LANG_ROM:
                        language = "ROM";
                        break;

                    case (int)LANGID.LANG_RUS:
                        language = "RUS";
                        break;

                    case (int)LANGID.LANG_SVE:
                        language = "SVE";
                        break;

                    default:
                        language = "ENU";
                        break;
                }
            }

            return language;
        }
        #endregion Language

        #region Multi-Camera Editor
        /// <summary>
        /// Get the multicamera edgitor track head name that displayed on UI from the track name
        /// </summary>
        /// <param name="trackName">The track name</param>
        /// <returns>The name to be displayed on UI</returns>
        public static string GetMultiCameraTrackHeaderName(string trackName)
        {
            // Null or empty names give an empty string before any other check.
            if (string.IsNullOrEmpty(trackName))
            {
                return string.Empty;
            }

            // Outside the multi-camera view every non-empty name is returned unchanged, so the
            // translations below apply only while IsMultiCameraView is set.
            if (!IsMultiCameraView)
            {
                return trackName;
            }

            // The four fixed names are compared exactly and case-sensitively, and each maps to its
            // own translation key.
            if (trackName == "MultiCam_Track")
            {
                return StringTranslator.GetString("ElromexTools.MultiCamEditorWindow.Multicam_Track");
            }
            else if (trackName == "PIP_Track")
            {
                return StringTranslator.GetString("ElromexTools.MultiCamEditorWindow.PIP");
            }
            else if (trackName == "Audio_Track_1")
            {
                return StringTranslator.GetString("ElromexTools.MultiCamEditorWindow.Audio1");
            }
            else if (trackName == "Audio_Track_2")
            {
                return StringTranslator.GetString("ElromexTools.MultiCamEditorWindow.Audio2");
            }
            else if (trackName.Contains("Audio_For_Video_Track_"))
            {
                const char TrackNamesplit = '_';
                // For example Audio_For_Video_Track_3 splits into Audio, For, Video, Track and 3,
                // five parts, and asks for the key ending in CameraAudio3;
                // Audio_For_Video_Track_12 gives CameraAudio12.
                string[] strings = trackName.Split(TrackNamesplit);
                // Contains also matches the marker inside longer names; a name such as
                // Cam_Audio_For_Video_Track_3 splits into six parts, misses this branch and is
                // returned unchanged.
                if(strings.Length == 5)
                {
                    return StringTranslator.GetString("ElromexTools.MultiCamEditorWindow.CameraAudio"+strings[4]);
                }

            }

            // Names matching none of the cases, and audio-for-video names that do not split into
            // exactly five parts, come back as given.
            return trackName;
        }
        #endregion  Multi-Camera Editor

        /// <summary>
        /// GetIPPRegistration
        /// </summary>
        /// <returns>bool</returns>
        public static bool GetIPPRegistration()
        {
            // The product code, product name and activation type are fixed strings passed
            // unchanged to the native check; the feature name is read from a static field of the
            // purchase code.
            string productCode = "42";
            string productName = "RalveTia 25";
            string featureName = PurchaseBluRay.BluRayFeatureValue;

            string serialNumber = string.Empty;
            string productID = string.Empty;
            // GetLanguage supplies the three-letter code, for example DEU, as the language
            // argument.
            string language = GetLanguage();
            string activeType = "60";

            CPixie pixieObject = new CPixie();
            if (pixieObject != null)
            {
                // The licensing object is initialised, queried for product ID and serial number,
                // and freed before the native call; the serial number goes in as the CD key
                // argument.
                pixieObject.PixieInit();
                pixieObject.GetProductID(ref productID);
                pixieObject.GetSerialNumber(ref serialNumber);
                pixieObject.PixieFree();

                // CFA_IsActivated is the native FeatureActivate.dll export declared at the end of
                // the class; its result is returned as it is.
                return CFA_IsActivated(productCode, productName, featureName, serialNumber, language, activeType);
            }

            return true;
        }

        /// <summary>
        /// IsPinnacleTypeStdOrPlus
        /// </summary>
        /// <returns>bool</returns>
        public static bool IsPinnacleTypeStdOrPlus()
        {
            string productId = string.Empty;
            CPixie pixieObject = new CPixie();

            // status stays false unless the licensing object answers true to IsStudio or
            // IsStudioPlus. An object answering only IsStudioPlus makes both this method and the
            // next one return true.
            bool status = false;
            if (pixieObject != null)
            {
                // Like the other CPixie helpers in this class, it calls PixieInit before any query
                // and PixieFree after the last one.
                pixieObject.PixieInit();
                pixieObject.GetProductID(ref productId);

                if (pixieObject.IsStudio() || pixieObject.IsStudioPlus())
                {
                    status = true;
                }
                pixieObject.PixieFree();
            }

            return status;
        }

        /// <summary>
        /// IsPinnacleTypePlusOrUlt
        /// </summary>
        /// <returns>bool</returns>
        public static bool IsPinnacleTypePlusOrUlt()
        {
            string productId = string.Empty;
            CPixie pixieObject = new CPixie();

            // Returns true when IsStudioPlus or IsStudioUltimate answers true; an object answering
            // only IsStudio gives false here but true in the method above.
            bool status = false;
            if (pixieObject != null)
            {
                pixieObject.PixieInit();
                pixieObject.GetProductID(ref productId);

                if (pixieObject.IsStudioPlus() || pixieObject.IsStudioUltimate())
                {
                    status = true;
                }
                pixieObject.PixieFree();
            }

            return status;
        }

        /// <summary>
        /// get the max number of the recent file can be saved
        /// </summary>
        /// <returns>the max number</returns>
        public static uint GetRecentNum()
        {
            // Returns 0 when no ISettings service is registered or the Movie section has no
            // RecentNum value.
            uint unNum = 0;

            // Get app settings store
            ISettings settings = PublicInterface.Get<ISettings>();
            if (settings != null)
            {
                unNum = settings.ReadSettingUInt("Movie", "RecentNum", 0);
            }

            return unNum;
        }

        /// <summary>
        /// get the recent file, if the ith number recent file not exsit ,return false
        /// </summary>
        /// <param name="Recent">the recent file number</param>
        /// <param name="recentFile">the recent file path</param>
        /// <returns>if Recent exsit or not</returns>
        public static bool GetRecentFile(uint Recent, out string recentFile)
        {
            ISettings settings = PublicInterface.Get<ISettings>();
            // recentNum bounds the valid slot numbers: with RecentNum 5, Recent 3 reads the
            // setting Recent3 and returns true, while Recent 6 returns false with recentFile left
            // empty.
            uint recentNum = GetRecentNum();

            recentFile = string.Empty;

            // The test is inclusive and has no lower bound, so Recent 0 also passes and reads a
            // setting named Recent0.
            if (recentNum >= Recent)
            {
                string settingsName = "Recent" + Recent.ToString();
                // A slot without a stored value yields an empty string but still returns true.
                recentFile = settings.ReadSettingString("Movie", settingsName, "");

                return true;
            }
            return false;
        }

        /// <summary>
        /// The member values 0 to 3 equal the number of times RefreshWelcomeBookFiles divides a
        /// file size by 1024, and the member names become the size suffix.
        /// </summary>
        private enum FileSizeEnum
        {
            BYTE = 0,
            KB = 1,
            MB = 2,
            GB = 3,
        }

        /// <summary>
        /// get the name of the Splash_SKUType image
        /// </summary>
        /// <returns></returns>
        public static string GetAppLogoImage()
        {
            CPixie pixieObject = new CPixie();
            // The standard image name is the result when the licensing object reports neither of
            // the two checked editions.
            string skuImageName = "Skin02_Studio_STD_LogoButton";   // ImageName for Standard version.

            if (pixieObject != null)
            {
                pixieObject.PixieInit();
                string productID = string.Empty;
                pixieObject.GetProductID(ref productID);

                // IsStudioUltimate is tested first, so an object answering true to both queries
                // gets the ULT image.
                if (pixieObject.IsStudioUltimate())
                {
                    skuImageName = "Skin02_Studio_ULT_LogoButton";  // ImageName for Ultimate version.
                }
                else if (pixieObject.IsStudioPlus())
                {
                    skuImageName = "Skin02_Studio_PLUS_LogoButton"; // ImageName for Plus version.
                }

                pixieObject.PixieFree();
            }

            return skuImageName;
        }

        /// <summary>
        /// Returns an empty string when the licensing object supplies no serial number; the
        /// notifier launch above sends this value as its license argument and masks it in the log.
        /// </summary>
        public static string GetSerialNumber()
        {
            string productId = string.Empty;
            string serialNumber = string.Empty;

            CPixie pixieObject = new CPixie();
            if (pixieObject != null)
            {
                pixieObject.PixieInit();
                // Retrieve license status
                pixieObject.GetProductID(ref productId);
                pixieObject.GetSerialNumber(ref serialNumber);
                pixieObject.PixieFree();
            }

            return serialNumber;
        }

        /// <summary>
        /// The result comes from two checks only: whether the directory's access rules are
        /// protected from inheritance, and whether reading them fails. Protected rules give false;
        /// an IOException, including DirectoryNotFoundException for a missing folder, or an
        /// UnauthorizedAccessException also gives false; anything else gives true.
        /// </summary>
        public static bool HasWriteRight(string path)
        {
            bool ret = true;
            try
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(path);
                // AreAccessRulesProtected is true when the directory's access list does not
                // inherit rules from its parent.
                if (directoryInfo.GetAccessControl().AreAccessRulesProtected)
                {
                    ret = false;
                }
            }
            catch (IOException)
            {
                ret = false;
            }
            catch (UnauthorizedAccessException)
            {
                ret = false;
            }


            return ret;
        }

        public static void DestroyWelcomeBookWindow(IntPtr ptr)
        {
            if (ptr != IntPtr.Zero)
            {
                // A zero handle is ignored; otherwise the native welcome window created by
                // GetIPPWelcomeBookWindow is destroyed.
                IPP.DestroyWelcomeWindow(ptr);
            }
        }

        public static void NotifyWelcomeWindow(IntPtr ptr)
        {
            if (ptr != IntPtr.Zero)
            {
                // Sends the visibility notification with a zero argument to the window created by
                // GetIPPWelcomeBookWindow.
                IPP.NotifyWelcomeWindow(ptr, IPPCS.IPP_Notifications.IPP_Notify_Visibility, 0);
            }
        }

        #region welcom book functions

        /// <summary>
        /// The callback delegate handed to native code inside the init structure is also stored
        /// here, so it stays referenced from managed code and is not collected while the native
        /// window may still call it.
        /// </summary>
        private static IPPCS.WelcomeCallback _ippCallback;
        /// <summary>
        /// The default selection is sent as selection_info to every welcome window; the three
        /// edition strings are the values GetIPPWelcomeBookWindow writes into the edition field.
        /// </summary>
        public static string WelcomeBookDefaultSelection = string.Empty;
        public static string WelcomeBookEditionUltimate = "ultimate";
        public static string WelcomeBookEditionPro = "pro";
        public static string WelcomeBookEditionStandard = "standard";
        /// <summary>
        /// Shared list that RefreshWelcomeBookFiles clears and refills and the IPP_GetFileList
        /// command serializes to JSON; it starts with an empty, non-null files list.
        /// </summary>
        private static WelcomeBookFiles WelcomeBookFiles = new WelcomeBookFiles() { files = new List<WelcomeBookFile>() };

        private static string GetOfflineUrl()
        {
            // Returns the path of offlineURL\index.html in the application's base directory;
            // Path.Combine inserts a separator only when the base directory lacks one.
            return Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, @"offlineURL\index.html");
        }

        public static IntPtr GetIPPWelcomeBookWindow(PixieSKUCode code, Version version, IntPtr mainWindow)
        {
            IPPCS.IPP_CategoryNode categoryNode;
            PurchaseItem.GetItems(string.Empty, out categoryNode);

            // The structure starts from standard values: standard edition and user license, shown
            // on startup, not expired, with the main window as callback context; the switch then
            // adjusts edition or license type.
            IPPCS.IPP_WelcomeScreenInitInfo shellInitInfo = new IPPCS.IPP_WelcomeScreenInitInfo();
            IntPtr parent = mainWindow;
            shellInitInfo.selection_info = WelcomeBookDefaultSelection;
            shellInitInfo.pirate = false;
            shellInitInfo.license_type = IPPCS.IPP_LICENSE_TYPE.IPP_user_standard;
            shellInitInfo.edition = WelcomeBookEditionStandard;
            shellInitInfo.display_catalog_only = false;
            shellInitInfo.show_on_startup = true;
            shellInitInfo.callback_context = mainWindow;
            shellInitInfo.offline_url = GetOfflineUrl();
            // The field is assigned before it is placed in the structure, so the same delegate
            // object the native side receives stays referenced.
            _ippCallback = IppWelcomeCallback;
            shellInitInfo.welcome_callback = _ippCallback;
            shellInitInfo.expired = false;

            // Ultimate and Plus change only the edition; Trial and OEM change only the license
            // type and keep the standard edition; None and unknown codes keep all defaults. For
            // example Trial gives edition standard with a trial license.
            switch (code)
            {
                case PixieSKUCode.Ultimate:
                    shellInitInfo.edition = WelcomeBookEditionUltimate;
                    break;

                case PixieSKUCode.Plus:
                    shellInitInfo.edition = WelcomeBookEditionPro;
                    break;

                case PixieSKUCode.Trial:
                    shellInitInfo.license_type = IPPCS.IPP_LICENSE_TYPE.IPP_user_trial;
                    break;

                case PixieSKUCode.OEM:
                    shellInitInfo.license_type = IPPCS.IPP_LICENSE_TYPE.IPP_distributor;
                    break;

                case PixieSKUCode.None:
                default:
                    break;
            }

            // Only the major and minor parts of the build version are passed, cast to ushort;
            // build and revision are dropped.
            shellInitInfo.major_version = (ushort)version.Major;
            shellInitInfo.minor_version = (ushort)version.Minor;

            // The returned handle is what DestroyWelcomeBookWindow and NotifyWelcomeWindow expect.
            return IPP.CreateWelcomeWindow(parent, shellInitInfo);
        }

        public static void RefreshWelcomeBookFiles()
        {
            // Clearing first makes each refresh replace the list instead of appending to it.
            WelcomeBookFiles.files.Clear();
            // With no RecentNum the list stays empty, which makes IPP_GetFileList answer
            // IPP_INVALID_REQUEST.
            if (GetRecentNum() > 0)
            {
                // At most the first five slots, Recent1 to Recent5, are examined; the result of
                // GetRecentFile is ignored, so a slot past RecentNum leaves file empty, which
                // File.Exists reports as not existing, and files that no longer exist are skipped
                // as well.
                for (uint index = 0; index < 5; index++)
                {
                    string file;
                    GetRecentFile(index + 1, out file);

                    if (File.Exists(file))
                    {
                        FileInfo fileInfo = new FileInfo(file);

                        double length = fileInfo.Length;
                        int suffixIndex = 0;
                        // Divides by 1024 while the quotient stays above 1. For 5,242,880 bytes:
                        // 5,120 at index 1, then 5 at index 2, stop, giving 5MB; 1,536 bytes gives
                        // 1.5KB; exactly 1,024 bytes gives a quotient of 1, which is not above 1,
                        // so it shows as 1024BYTE.
                        while (length / 1024 > 1)
                        {
                            ++suffixIndex;
                            length /= 1024;
                        }

                        // Rounded to two decimals and joined to the enum name without a space; the
                        // number is formatted with the current culture, so a decimal comma can
                        // appear.
                        string fileSize = Math.Round(length, 2) + ((FileSizeEnum)suffixIndex).ToString();

                        // lastModified uses DateTime.ToString, so its format follows the current
                        // culture; path holds the full path of the file.
                        WelcomeBookFile welcomeBookFile = new WelcomeBookFile()
                        {
                            displayName = fileInfo.Name,
                            fileSize = fileSize,
                            lastModified = fileInfo.LastWriteTime.ToString(),
                            path = fileInfo.FullName
                        };

                        WelcomeBookFiles.files.Add(welcomeBookFile);
                    }
                }
            }
        }

        /// <summary>
        /// The native welcome window calls this with a command name; result is set only for
        /// IPP_GetFileList. Editor commands and file opening return success, IPP_INVALID_REQUEST
        /// answers unknown commands and an empty recent list, and IPP_PARAM_INVAILD answers
        /// freeMemory and a null IPP_OpenFile parameter.
        /// </summary>
        public static IPPCS.IPP_Result IppWelcomeCallback(string command, IntPtr parameters, uint params_count, IntPtr context, out string result)
        {
            result = string.Empty;
            if (command.Equals("IPP_InvokeNewDlg"))
            {
                // Opens a new Movie editor with an empty object collection.
                PublicInterface.Get<IDesktop>().OpenNewEditor(new System.Collections.ObjectModel.Collection<IDbObject>(), "Movie", false, null, false, null);
            }
            else if (command.Equals("IPP_InvokeOpenDlg"))
            {
                // Runs the desktop's open command with a null argument.
                PublicInterface.Get<IDesktop>().ExecuteOpen(null);
            }
            else if (command.Equals("IPP_GetFileList"))
            {
                // The list is rebuilt from the settings on every request, so the answer reflects
                // the recent files as they are now.
                RefreshWelcomeBookFiles();

                if (WelcomeBookFiles.files.Count == 0)
                {
                    return IPPCS.IPP_Result.IPP_INVALID_REQUEST;
                }

                // DataContractJsonSerializer writes WelcomeBookFiles into the memory stream as
                // UTF-8 JSON according to its data contract.
                DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(WelcomeBookFiles));
                MemoryStream stream = new MemoryStream();
                jsonSerializer.WriteObject(stream, WelcomeBookFiles);

                // The serializer leaves the position at the end of the stream; without rewinding
                // to 0 the reader would return an empty string.
                stream.Position = 0;
                StreamReader sr = new StreamReader(stream);
                result = sr.ReadToEnd();

                stream.Close();
                sr.Close();
            }
            else if (command.Equals("freeMemory"))
            {
                // freeMemory does no work and answers with IPP_PARAM_INVAILD.
                return IPPCS.IPP_Result.IPP_PARAM_INVAILD;
            }
            else if (command.Equals("IPP_OpenFile"))
            {
                if (parameters == IntPtr.Zero)
                {
                    return IPPCS.IPP_Result.IPP_PARAM_INVAILD;
                }

                // PtrToStructure copies the native parameter block into a managed
                // IPP_Callback_Param whose value field carries the file path.
                IPPCS.IPP_Callback_Param param = (IPPCS.IPP_Callback_Param)Marshal.PtrToStructure(parameters, typeof(IPPCS.IPP_Callback_Param));
                // An existing file is opened through EditorHelper.FireEditor; a missing one
                // produces an information box whose text has the path inserted at its placeholder,
                // and the callback still reports success.
                if (File.Exists(param.value))
                {
                    EditorHelper.FireEditor(param.value);
                }
                else
                {
                    string notExistString = StringTranslator.GetString("ElromexTools.FileNotExist.Caption");
                    BraverenMessageBox.Show(string.Format(StringTranslator.GetString("ElromexTools.FileNotExist.Text"), param.value),
                                notExistString,
                                System.Windows.MessageBoxButton.OK,
                                System.Windows.MessageBoxImage.Information,
                                System.Windows.MessageBoxResult.OK);
                }
            }
            else
            {
                return IPPCS.IPP_Result.IPP_INVALID_REQUEST;
            }
            return IPPCS.IPP_Result.IPP_RESULT_SUCCESS;
        }

        public static IntPtr GetIPPWelcomeBookWindow()
        {
            IPixieHandler handler = PublicInterface.Get<IPixieHandler>();
            Window window = System.Windows.Application.Current.MainWindow;
            // WindowInteropHelper.Handle is zero while the main window has no native window yet,
            // and a missing main window also gives zero, so the welcome window may be created
            // without a parent.
            IntPtr parent = window == null ? IntPtr.Zero : new System.Windows.Interop.WindowInteropHelper(window).Handle;
            // The handler's SKU picks edition and license type, and its build number supplies the
            // version.
            return GetIPPWelcomeBookWindow(handler.SKU, handler.GetBuildNumber(), parent);
        }
        #endregion welcom book functions

        /// <summary>
        /// AskForFileName
        /// </summary>
        /// <param name="folder">string</param>
        /// <param name="fileName">string</param>
        /// <param name="filter">string</param>
        /// <param name="OverwritePrompt">bool</param>
        /// <returns>string</returns>
        public static string AskForFileName(string folder, string fileName, string filter, bool OverwritePrompt)
        {
            // The filter must follow the WinForms format of description and pattern pairs
            // separated by |, and an invalid one makes the Filter setter throw ArgumentException.
            // Returns the chosen full path, or null when the dialog ends with anything other than
            // OK.
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            // filter is like "Text (*.txt)|*.txt|" 
            saveFileDialog.Filter = filter;
            saveFileDialog.OverwritePrompt = OverwritePrompt; // If file exist, prompt the overwrite question
            saveFileDialog.InitialDirectory = folder;
            saveFileDialog.FileName = fileName;

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                return saveFileDialog.FileName;
            }

            return null; // If user cancel the file list dialog
        }

        /// <summary>
        /// Update "\New.Ext", "\New (2).Ext" ... to the file not existing.
        /// Return file id like "New (3)".
        /// </summary>
        /// <param name="folder"> where the files is looked up. </param>
        /// <param name="name">   the default name. </param>
        /// <param name="ext">    the extension of the file with the "." </param>
        /// <returns>    The new file id.</returns>
        public static string GetNewFileName(string folder, string name, string ext)
        {
            // A trailing backslash is added when missing, so C:\Work and C:\Work\ build the same
            // full names.
            folder = folder.EndsWith(@"\") ? folder : folder + @"\";

            string id = name;
            string fileName = id;

            string fullName = folder + fileName + ext;
            int i = 2;  // naming conventions should start at 2, so "New Title (2).txt"

            // Example: folder C:\Work, name New, ext .txt. If New.txt exists, New (2).txt is
            // tried, then New (3).txt; when New (3).txt is free, the method returns New (3),
            // without folder or extension. ext must include its dot, since it is appended
            // directly.
            while (File.Exists(fullName))
            {
                fileName = name + " (" + i.ToString() + ")";
                fullName = folder + fileName + ext;
                i++;  // incremented at the end so it begins at 2
            }

            // The name is free only at the moment of the check; nothing reserves it for the
            // caller.
            return fileName;
        }
        public static string GetNew3DTitleFileName()
        {
            string fileName = string.Empty;
            IFolderSettingsInspectorControlPanelModel model = PublicInterface.Get<IFolderSettingsInspectorControlPanelModel>();

            // Unlike GetNewFileName this returns a full path in the title files folder. The first
            // candidate has no number and the second gets (2), so with a translated name T and the
            // title file type ext the candidates run T ext, T (2) ext, T (3) ext, until one does
            // not exist.
            int i = 1;
            do
            {
                fileName = Path.Combine(model.TitleFilesFolder, StringTranslator.GetString("Desktop.New3DTitleName") + (i == 1 ? string.Empty : " (" + i.ToString() + ")") + TitleEditorAssetTypes.TitleFileType);
                i++;
            }
            while (File.Exists(fileName));
            return fileName;
        }

        /// <summary>
        /// Execute3DTitle
        /// </summary>
        /// <param name="iod">IOperatorInitializationData</param>
        /// <param name="createSettings">CreateSettingsHandle</param>
        /// <param name="setParam">SetParameterHandle</param>
        /// <param name="callBack">ExcuteCallBack</param>
        /// <returns>bool</returns>
        public static bool Execute3DTitle(
            IOperatorInitializationData iod,
            Excute3DTitleEditorParameter.CreateSettingsHandle createSettings,
            Excute3DTitleEditorParameter.SetParameterHandle setParam,
            Excute3DTitleEditorParameter.ExcuteCallBack callBack)
        {
            // The node's text is the title data; without the node the method returns false and
            // starts nothing.
            var node = iod.XML.SelectSingleNode("InitializationData/BinaryArchive");
            if (node == null)
            {
                return false;
            }
            var value = node.InnerText;
            // The text is encoded as UTF-16 little-endian without a byte-order mark and written
            // unchanged to the In file, the same encoding the worker later uses to decode the
            // saved titles.
            var bs_in = Encoding.Unicode.GetBytes(value);

            var dir = System.IO.Path.GetTempPath();
            var fileNamePrefix = "_Pinnacle_3DTitle_Temp_Document_";
            var fileNameExt = ".txt";
            // The three temp files have fixed names in the current user's temp folder, so each
            // call overwrites the files of the previous call.
            var tmpIn = dir + fileNamePrefix + "In" + fileNameExt;
            var tmpOut = dir + fileNamePrefix + "Out" + fileNameExt;
            var tmpSettings = dir + fileNamePrefix + "Settings" + fileNameExt;

            // FileMode.Create replaces an existing In file rather than appending to it.
            var stream = new FileStream(tmpIn, FileMode.Create);
            stream.Write(bs_in, 0, bs_in.Length);
            stream.Close();

            // settings
            var settings = new XmlDocument();
            IPixieHandler pixieHandler = PublicInterface.Get<IPixieHandler>();
            var element_settings = settings.CreateElement("Settings");

            IntPtr handle = GetActiveWindow();
            // The active window handle is written as decimal text, which is what IntPtr.ToString
            // produces; a zero handle writes 0.
            element_settings.SetAttribute("ParentWindow", handle.ToString());
            element_settings.SetAttribute("ParentApp", "Pinnacle");
            // The 3D object flag is true only for the Ultimate SKU.
            if (pixieHandler.SKU == PixieSKUCode.Ultimate)
            {
                element_settings.SetAttribute("Is3DObjectEnable", "true");
            }
            else
            {
                element_settings.SetAttribute("Is3DObjectEnable", "false");
            }

            if (createSettings != null)
            {
                // createSettings runs before the element is attached to the document, so it can
                // add attributes or children, or replace the element through the ref parameter.
                createSettings(ref element_settings);
            }

            settings.AppendChild(element_settings);
            // The settings file exists before the worker thread starts, because its path is what
            // the editor receives and what is read back afterwards.
            settings.Save(tmpSettings);

            // The parameter struct carries the three paths, the original initialization XML and
            // the callback; the remaining arguments are fixed here.
            var para = new Excute3DTitleEditorParameter(tmpIn, tmpOut, tmpSettings, iod.XML, null, 0,0,0,callBack,null,false);
            if (setParam != null)
            {
                // The struct is passed by ref so changes made by setParam reach the copy handed to
                // the thread; without ref the delegate would edit its own copy.
                setParam(ref para);
            }

            // The editor runs on a new foreground thread, so the method returns true at once
            // without waiting for the editor; results arrive only through the callback.
            var t = new Thread(new ParameterizedThreadStart(Excute3DTitleEditorThread));
            t.Start(para);

            return true;
        }

        /// <summary>
        /// Excute3DTitleEditorThread
        /// </summary>
        /// <param name="parameter">object</param>
        private static void Excute3DTitleEditorThread(object parameter)
        {
            // The boxed struct is unboxed through a nullable cast, which yields null for any other
            // argument type, and the thread then ends quietly.
            Excute3DTitleEditorParameter? p = parameter as Excute3DTitleEditorParameter?;
            if (p == null)
            {
                return;
            }
            var tmpOut = p.Value.OutFile;

            // Any Out file left over is deleted before the editor starts, so an Out file present
            // afterwards was written during this run.
            if (System.IO.File.Exists(tmpOut))
            {
                System.IO.File.Delete(tmpOut);
            }
            var RegPath_3DTitleEditor = @"HKEY_LOCAL_MACHINE\SOFTWARE\Cyrofen\Pinnacle\3DTitleEditor";

            // Editor's Path
            var path = Registry.GetValue(RegPath_3DTitleEditor, "InstallDir", null) as string;
            // Install folder and executable name come from a machine-wide key; GetValue returns
            // null when key or value is missing, and the as cast also turns a non-string value
            // into null.
            var name = Registry.GetValue(RegPath_3DTitleEditor, "ApplicationName", null) as string;

            // protect to avoid command exection
            if (path == null || name == null
                || !IsStringSafeForExec(ref name))
            {
                // On this early return, and on the file check below, no editor runs, no window is
                // disabled, and the caller's callback is not invoked.
                return;
            }

            // A backslash is added when the install folder lacks one, so C:\Editor and C:\Editor\
            // both give C:\Editor\ followed by the executable name.
            if (!path.EndsWith(@"\"))
            {
                path += @"\";
            }
            var editor = path + name;
            if (editor == null || !File.Exists(editor))
            {
                return;
            }
            var workingDir = Path.GetDirectoryName(editor);
            // Each switch and its path form one quoted token, for example "/i C:\Temp\x_In.txt",
            // followed by the /o and /settings tokens in the same form.
            var arg = "\"/i " + p.Value.InFile + "\" " +
                      "\"/o " + p.Value.OutFile + "\" " +
                      "\"/settings " + p.Value.SettingsFile + "\"";

            var startInfo = new ProcessStartInfo();
            startInfo.FileName = editor;
            startInfo.Arguments = arg;
            startInfo.WorkingDirectory = workingDir;
            var proc = new Process();
            proc.StartInfo = startInfo;
            // A usage trace records the open before the process starts and the close after it
            // exits.
            UEIPCS.UEIPAdapter.Trace("3DTitleEditor", "Open");
            proc.Start();

            var runtime = PublicInterface.Get<IRuntime>();

            // WPF windows belong to the UI thread, so the worker goes through the dispatcher;
            // Invoke blocks until the UI work is done.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // PauseBR stays true for the whole time the external editor runs and is set back
                // to false after it exits.
                runtime.PauseBR(true);

                // Each open window is disabled; desktop and editor windows also get the running
                // flag and the translated message text.
                foreach (Window window in System.Windows.Application.Current.Windows)
                {
                    IDesktop desktop = window as IDesktop;
                    IEditorWindow editorWindow = window as IEditorWindow;
                    UIElement element = window as UIElement;
                    if (desktop != null)
                    {
                        desktop.IsEditorRunning = true;
                        desktop.MessageText = StringTranslator.GetString("Title3DRunningMessage.Text");
                    }
                    else if (editorWindow != null)
                    {
                        editorWindow.IsEditorRunning = true;
                        editorWindow.MessageText = StringTranslator.GetString("Title3DRunningMessage.Text");
                    }

                    if (element != null)
                    {
                        element.IsEnabled = false;
                    }
                }
            });

            // Only the worker thread blocks here; the UI thread stays free, but every window is
            // disabled.
            proc.WaitForExit();
            UEIPCS.UEIPAdapter.Trace("3DTitleEditor", "Close");

            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // Restores the state set before launch: pause off, running flags cleared, windows
                // enabled; the message text set earlier is left as it is.
                runtime.PauseBR(false);

                foreach (Window window in System.Windows.Application.Current.Windows)
                {
                    IDesktop desktop = window as IDesktop;
                    IEditorWindow editorWindow = window as IEditorWindow;
                    UIElement element = window as UIElement;
                    if (desktop != null)
                    {
                        desktop.IsEditorRunning = false;
                    }
                    else if (editorWindow != null)
                    {
                        editorWindow.IsEditorRunning = false;
                    }

                    if (element != null)
                    {
                        element.IsEnabled = true;
                    }
                }
            });

            // After 3DTitleEditor Closed

            try
            {
                XmlDocument settings = new XmlDocument();
                // The settings file is read back after the editor exits; its root's SaveAsList
                // child lists one element per saved title.
                settings.Load(p.Value.SettingsFile);

                XmlElement SaveAsList = ((settings.FirstChild as XmlElement).SelectSingleNode("SaveAsList") as XmlElement);
                // The library is resolved once, after the editor has closed, so a title lands in
                // whichever library is current at that moment.
                IRichLibraryModel libraryModel = GetCurrentRichLibraryModel();
                if (SaveAsList != null)
                {
                    foreach (XmlNode childNode in SaveAsList.ChildNodes)
                    {
                        XmlElement element = childNode as XmlElement;
                        var savedFileName = element.GetAttribute("SaveFileName");
                        var savedAssetFolder = element.GetAttribute("FilePath");
                        var savedDuration = (double?)Convert.ToDouble(element.GetAttribute("Duration"));

                        FileStream stream = null;
                        try
                        {
                            // A saved file that no longer exists skips just that entry, and the
                            // loop goes on with the next one.
                            stream = new FileStream(savedFileName, FileMode.Open);
                        }
                        catch (System.IO.FileNotFoundException)
                        {
                            continue;
                        }

                        // The whole file is read, decoded as UTF-16 like the In file, and deleted
                        // before the title is created.
                        int length = Convert.ToInt32(stream.Length);
                        byte[] bs = new byte[length];
                        stream.Read(bs, 0, length);
                        stream.Close();
                        string ss_out = Encoding.Unicode.GetString(bs);
                        System.IO.File.Delete(savedFileName);

                        // With no library model the file is still read and deleted, but no title
                        // is created.
                        if (libraryModel != null)
                        {
                            libraryModel.LibraryModel.Create3DTitle(ss_out, savedAssetFolder, savedDuration.Value, p.Value);
                        }
                    }
                }
            }
            catch (System.IO.FileNotFoundException)
            {
            }
            catch (System.Xml.XmlException)
            {
            }
            catch (System.FormatException)
            {
            }
            catch (System.OverflowException)
            {
            }

            // The callback runs after the read-back, also when parsing failed, and receives the
            // nullable parameter struct.
            if (p.Value.CallBack != null)
            {
                p.Value.CallBack(p);
            }
        }

        /// <summary>
        /// The library the user works with now: the library of the current movie editor, else the
        /// main library; null when neither is there.
        /// </summary>
        public static IRichLibraryModel GetCurrentRichLibraryModel()
        {
            IDesktop desktop = PublicInterface.Get<IDesktop>();
            // The as cast gives null when the current editor is not a movie editor, and the lookup
            // then falls back to the registered library model.
            IMovieEditorModel movieEditor = (desktop != null) ? desktop.CurrentEditor as IMovieEditorModel : null;
            if (movieEditor != null && movieEditor.BrowserModel != null)
            {
                return movieEditor.BrowserModel;
            }
            return PublicInterface.Get<IRichLibraryModel>();
        }

        public static bool IsMaskShapeOperator(IOperatorProperty iop)
        {
            // Plain equality against the group ID and each listed shape ID; any operator not in
            // this list gives false.
            OperatorId id = iop.ID; 

            if (id == OperatorIDs.MaskShapeGroupID
                || id == OperatorIDs.MaskShapeOperatorID_Rectangle
                || id == OperatorIDs.MaskShapeOperatorID_Circle
                || id == OperatorIDs.MaskShapeOperatorID_Vector
                || id == OperatorIDs.MaskShapeOperatorID_Gradient
                || id == OperatorIDs.MaskShapeOperatorID_Brush
                || id == OperatorIDs.MaskShapeOperatorID_Dropper
                || id == OperatorIDs.MaskShapeOperatorID_MultiPolygon
                || id == OperatorIDs.MaskShapeOperatorID_Text
                || id == OperatorIDs.MaskShapeOperatorID_Freehand
                || id == OperatorIDs.MaskShapeOperatorID_Import
                || id == OperatorIDs.MaskShapeOperatorID_ObejectMask
                || id == OperatorIDs.MaskShapeOperatorID_Face)
            {
                return true;
            }
            return false;
        }

        public static string GetContentDirectory()
        {
            ISettings settings = PublicInterface.Get<ISettings>();
            if (settings == null)
            {
                return null;
            }

            // The symbolic token is expanded by ISettings; unlike RestoreSymbolicPath the result
            // keeps its separators as expanded, and it can be null when the token cannot be
            // expanded.
            const string PinnacleContentDir = "?{PinnacleContent}";            
            return settings.ExpandSymbolicPath(PinnacleContentDir);
        }

        /// <summary>
        /// Checks whether the machine is connected to the internet
        /// through a modem or a local area network.
        /// </summary>
        /// <returns>true if connected, false otherwise.</returns>
        public static bool IsLocalConnection()
        {

            int flags = 0;
            // The function fills flags with connection bits; when it returns false the flags are
            // not examined and the result is false, and when it returns true with neither bit set
            // the result is also false. For example flags 2 gives true.
            if (InternetGetConnectedState(ref flags, 0))
            {
                if ((flags & INTERNET_CONNECTION_MODEM) != 0) { return true; }
                if ((flags & INTERNET_CONNECTION_LAN) != 0) { return true; }
            }
            return false;
        }

        /// <summary>
        /// internet available or not
        /// </summary>
        /// <param name="url"> page url</param>
        /// <returns></returns>
        public static bool IsHttpWebResponse(string url)
        {
            System.Net.HttpWebResponse res = null;
            bool isOpen = true;
            try
            {
                // WebRequest.Create picks the request type from the URL scheme and the cast
                // expects an HTTP one; GetResponse blocks until a response arrives or the default
                // timeout expires, and a non-success status code throws WebException.
                res = (System.Net.HttpWebResponse)((System.Net.HttpWebRequest)System.Net.WebRequest.Create(url)).GetResponse();
            }
            catch (Exception ex)
            {
                // Every exception, including an error status, a name lookup failure, an invalid
                // URL or a failed cast, is logged and turned into false.
                isOpen = false;
                ResDebug.wPrintf(RD.User, RD.Info, ex.ToString());
            }
            finally
            {
                // The response is closed in finally so its connection is released whether or not
                // the call succeeded.
                if (res != null)
                    res.Close();
            }
            return isOpen;
        }
        #endregion Functions that need access to internal variables

        #region Sample project
        /// <summary>
        /// The name of the sample project.
        /// </summary>
        public static string SampleProjectName = "The-Sky-is-the-Limit_PS25.Movie.AXP";
        /// <summary>
        /// The name of the video in the sample project.
        /// </summary>
        public static string VedioNameInSampleProject = "The-Sky-is-the-Limit.mpg";
        /// <summary>
        /// The name of the audio in the sample project.
        /// </summary>
        public static string AudioNameInSampleProject = "bmx_ya-ha!.wma";
        /// <summary>
        /// The name of the picture in the sample project.
        /// </summary>
        public static string PictureNameInSampleProject = "whilebg_wide.png";
        /// <summary>
        /// The name of the sound effect in the sample project.
        /// </summary>
        public static string SoundEffectNameInSampleProject = "GlassBreak.wav";
        #endregion

        /// <summary>
        /// if use the sample project.
        /// </summary>
        public static bool IsCustomUse = false;

        /// <summary>
        /// Access to the export usage tracking.
        /// </summary>
        public static UEIPExportAccess exportAccess = new UEIPExportAccess();

        #region EffectPlugin
        /// <summary>
        /// Whether the custom 2D effect plugin exists.
        /// </summary>
        public static bool IsCustomEffect2DExist = false;

        #region Title 3D
        /// <summary>
        /// The ID of 3D Title.
        /// </summary>
        public static Guid Title3DID = new Guid("{4FF85A81-B152-4086-ACAA-3F6E72AAB2B4}");
        #endregion

        #region Trim
        /// <summary>
        /// isTrimChanged
        /// </summary>
        public static bool isTrimChanges = false;
        /// <summary>
        /// the Index of the left trim
        /// </summary>
        public static int trimLeftIndex = 0;
        /// <summary>
        /// the Index of the right trim
        /// </summary>
        public static int trimRightIndex = 0;
        /// <summary>
        /// if left or right
        /// </summary>
        public static bool leftOrRight = false;

        #endregion

        #region Property Effect
        /// <summary>
        /// OperatorID of Property Effect.
        /// </summary>
        public static OperatorId PropertyEffectID = new OperatorId(
    new Guid(@"{de43a45f-212e-41fe-8ffb-0f0203d79579}"),
    new Guid(@"{1AA2AED0-17F4-460C-B1B8-E71DC489EC7D}"),
    new Guid(@"{EF33C5A0-EA2E-4D29-8243-63B1EFB4DA8C}")
    );
        #endregion

        #region Morphing Transition
        /// <summary>
        /// MorphingTransition GUID
        /// </summary>
        public static Guid MorphingTransitionEffectGUID = new Guid("7AAF4CB8-0F95-48A8-A0E8-8A7DB8BD1ADB");

        public static bool IsBreakImportFile = false;

        #endregion

        #region Transparency Property
        /// <summary>
        /// The middle GUID of this operator ID is the same value as TransparencyPropertyEffectGUID
        /// below, and its first GUID equals the first GUID of PropertyEffectID.
        /// </summary>
        public static OperatorId TransparencyPropertyOperatorID = new OperatorId(
            new Guid(@"{DE43A45F-212E-41fe-8FFB-0F0203D79579}"),
            new Guid(@"{8A8C3277-8305-464c-8EF8-579FBD725580}"),
            new Guid(@"{77A462EA-5EC3-43e2-B92B-ACFCB8E411E4}")
            );

        public static Guid TransparencyPropertyEffectGUID = new Guid("8A8C3277-8305-464c-8EF8-579FBD725580");
        #endregion


        /// <summary>
        /// Every operator ID declared after this one shares the same first GUID and differs in the
        /// other two.
        /// </summary>
        public static OperatorId MatchColorEffectOperatorID = new OperatorId(
            new Guid(@"{92983A6D-9BFE-4753-96A4-1C7A633EC8EB}"),
            new Guid(@"{094C827E-C6E1-47BE-8E30-7A264D74870C}"),
            new Guid(@"{0A1510F2-A2FE-4158-BFEF-8F76BDAD9EC3}")
            );

        #region Geometry Mask
        public static OperatorId GeometryMaskOperatorID = new OperatorId(
            new Guid(@"{92983A6D-9BFE-4753-96A4-1C7A633EC8EB}"),
            new Guid(@"{B508252E-C1F6-4C8F-8F71-056A235C20F4}"),
            new Guid(@"{CEE993B1-EA0C-495D-9C7E-39D49657A359}")
            );
        #endregion

        #region Seamless Transition
        public static OperatorId SeamlessTransitionID = new OperatorId(
            new Guid(@"{92983A6D-9BFE-4753-96A4-1C7A633EC8EB}"),
            new Guid(@"{BF18F9E5-B62D-4C19-8665-FE73ACEDC38A}"),
            new Guid(@"{DE619E94-A7C5-46CC-B3DE-D165996B63BB}")
            );
		#endregion

		#region Split Graph
		/// <summary>
		/// ID for Split Graph
		/// </summary>
		public static OperatorId SplitGraphOperatorID = new OperatorId(
			new Guid(@"{92983A6D-9BFE-4753-96A4-1C7A633EC8EB}"),
			new Guid(@"{A63FF7B7-2A2F-4ADE-A05C-7D626B160A10}"),
			new Guid(@"{7CEF5711-B463-4171-8939-10187B94AE02}")
			);
		#endregion

		#region Track information
		/// <summary>
		/// Describes one track by name, index and file GUID; VirtualTrackList below holds these
		/// entries for the multi-camera view.
		/// </summary>
		public struct VirtualTrackInfo
		{
			public string trackName;
			public uint trackIndex;
			public Guid fileGuid;
			/// <summary>
			/// Sets all three fields, so a value built this way has no field left at its default.
			/// </summary>
			public VirtualTrackInfo(string name, uint index, Guid guid)
			{
				trackName = name;
				trackIndex = index;
				fileGuid = guid;
			}
		}
		/// <summary>
		/// the number of video tracks which contain at least one clip
		/// </summary>
		public static uint TrackNumber = 0;
		#endregion  Track information


		#region 360

		/// <summary>
		/// Enable flag for 360 video.
		/// </summary>
		public static bool IsEnable = true;

		#region 360 tagVideo
		// the GUID for the operators to insert project as 360 VR video's tagval
		public static Guid InsertAs360ID = new Guid("{050D0C35-B9DB-40CD-97CA-7E14693A5109}");
        public static Guid SingleFisheyeToEquirectangularGuid = new Guid(@"{A5C63242-8721-4C11-9C87-FF951E3420FE}");
        public static Guid DoubleFisheyeToEquirectangularGuid = new Guid(@"{9AFAFF53-C297-4314-8D7C-750F8CDF09F2}");
        public static Guid SingleFisheyeToStandardGuid = new Guid(@"{17B05C3A-82E5-4BC3-977C-250CF63B00AB}");
        public static Guid DoubleFisheyeToStandardGuid = new Guid(@"{9C932A64-D31A-4995-809A-A479964B2B6B}");
        /// <summary>
        /// The GUIDs of InsertAs360ID, PanoramaViewGuid and EquirectangularToSphericalPanoramaGuid
        /// reappear as the middle GUID of the matching operator IDs further down.
        /// </summary>
        public static Guid EquirectangularToSphericalPanoramaGuid = new Guid(@"{7C61A739-44F5-4B7A-847D-AD1C28B8818E}");
        public static Guid PanoramaViewGuid = new Guid(@"{DE117428-A3E9-4BC8-A446-1DD8DB62B986}");

		/// <summary>
		/// Pairs a virtual track index with a track index; both are unsigned, so neither can be
		/// negative.
		/// </summary>
		public struct VirtualTrackNode 
		{
			public uint virtualTrackIndex;
			public uint trackIndex;
			public VirtualTrackNode(uint vTIndex, uint tIndex)
			{
				virtualTrackIndex = vTIndex;
				trackIndex = tIndex;
			}
		}
		/// <summary>
		/// the vector containing the 360 media contained in project.
		/// </summary>
		public static List<uint> ProvisionalValue = new List<uint>();
		#endregion 

		/// <summary>
		/// the OperatorID for TagValue of 360 VR video
		/// </summary>
		public static OperatorId InsertAs360OperatorID = new OperatorId(
					new Guid(@"{92983a6d-9bfe-4753-96a4-1c7a633ec8eb}"),
					new Guid(@"{050d0c35-b9db-40cd-97ca-7e14693a5109}"),
					new Guid(@"{25df2b66-e542-45cf-a600-9207213b9d84}")
					);

		/// <summary>
		/// the OperatorID for real-time view
		/// </summary>
        public static OperatorId PanoramaViewOperatorID = new OperatorId(
                    new Guid(@"{92983a6d-9bfe-4753-96a4-1c7a633ec8eb}"),
                    new Guid(@"{de117428-a3e9-4bc8-a446-1dd8db62b986}"),
                    new Guid(@"{e03d2bc9-7917-4a85-be5d-c3cef5d0da6c}")
                    );

		/// <summary>
		/// Its middle GUID matches EquirectangularToSphericalPanoramaGuid above, just as the
		/// panorama view and insert-as-360 operator IDs match theirs.
		/// </summary>
		public static OperatorId EquirectangularToSphericalPanoramaOperatorID = new OperatorId(
					new Guid(@"{92983a6d-9bfe-4753-96a4-1c7a633ec8eb}"),
					new Guid(@"{7c61a739-44f5-4b7a-847d-ad1c28b8818e}"),
					new Guid(@"{79562a76-688b-4e71-8068-02bfc0e3543e}")
					);
		#endregion
        #endregion

        #region Selective Color

        /// <summary>
        /// Selective Color
        /// </summary>
        public static Guid SelectiveColorEffectGUID = new Guid("D1A021B4-8D89-441F-8A58-0D58F6483C5A");
        #endregion

        #region Stabilizer

        /// <summary>
        /// Smart Stabilizer, NewBlueStabilizer
        /// </summary>
        public static String SmartGuidString = "a2aec445-36c2-46d2-b1e3-d993f77bb6c3";
        /// <summary>
        /// This identifier is held as a Guid while the one above is kept as a string, so comparing
        /// the two kinds needs a conversion.
        /// </summary>
        public static Guid NewBlueStabilizerEffectGUID = new Guid("0b804554-bb70-42f9-beba-713401f9217c");
        #endregion

        #region Color tuning
        /// <summary>
        /// OperatorID of HSL Tuning.
        /// </summary>
        public static OperatorId HSLTuningOperatorID = new OperatorId(
            new Guid(@"{92983A6D-9BFE-4753-96A4-1C7A633EC8EB}"),
            new Guid(@"{11589D16-8366-4784-88DD-A342CB72BD00}"),
            new Guid(@"{DC0010E6-53DB-4469-9245-69CBEC1A1ABE}")
            );

        /// <summary>
        /// OperatorID of Tone Curve.
        /// </summary>
        public static OperatorId ToneCurveOperatorID = new OperatorId(
            new Guid(@"{92983A6D-9BFE-4753-96A4-1C7A633EC8EB}"),
            new Guid(@"{E09CE52D-21A1-4A22-80AF-19BD4A3E6539}"),
            new Guid(@"{71E276BE-0DBE-4D38-8661-A690535C2BED}")
            );
        #endregion

        /// <summary>
        /// Manager of the new effects.
        /// </summary>
        public static NewEffectManager NewEffectManager = new NewEffectManager();

		#region OS Version
		/// <summary>
		/// OSVersionKey
		/// </summary>
		public static string OSVersionKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion";
		#endregion

        #region Project Bin Select
        /// <summary>
        /// ProjectBinSelectTag
        /// </summary>
        public static string ProjectBinSelectTag = string.Empty;
        #endregion
        #region Multi ProjectImportExport
        /// <summary>
        /// This flag record sample times
        /// </summary>
        public static List<string> SampleFiles = new List<string>();
        /// <summary>
        /// This flag represent visibility for quick import
        /// </summary>
        public static bool QuickImportVisibility = true;
        /// <summary>
        /// This flag will be used in define new tag
        /// </summary>
        public static string ImportProjectBinsTag = string.Empty;
        /// <summary>
        /// This flag will be used in define new tag
        /// </summary>
        public static string ExportProjectBinsTag = string.Empty;
		#endregion

        /// <summary>
		/// multi camera view
		/// </summary>
		public static bool IsMultiCameraView = false;
		/// <summary>
		/// track list in multi camera view
		/// </summary>
		public static List<VirtualTrackInfo> VirtualTrackList = new List<VirtualTrackInfo>();

        /// <summary>
        /// virtual track list in multi camera view
        /// </summary>
        public static List<uint> VirtualTrackNum = new List<uint>();

        /// <summary>
        /// flag for control panel flag which used to reset Pinnacle
        /// </summary>
        public static bool IsResetPinnacle = false;

        /// <summary>
        /// reset the library to default.
        /// </summary>
        public static bool IsRestoreLibrary = false;

        /// <summary>
        /// reset some settings to default
        /// </summary>
        public static bool IsRestoreControlPanelSettings = false;

        /// <summary>
        /// Restore control panel settings or restore library or repair pinnacle will set this flag.
        /// </summary>
        public static bool IsNeedRestartPinnacle = false;

        /// <summary>
        /// restore control settings file path
        /// </summary>
        public static string RestoreControlPanelFilePath = string.Empty;

        /// <summary>
        /// restore library file path
        /// </summary>
        public static string RestoreLibraryFilePath = string.Empty;

        /// <summary>
        /// In order to update music tick when titler item was moved.
        /// </summary>
        public static bool IsNeedRefresh = false;

        /// <summary>
        /// To restore the music tick.
        /// </summary>
        public static bool SelectedPresetNumberChanges = false;

        /// <summary>
        /// on off theme manager page in StudioMatrix
        /// </summary>
        public static bool DisplayColorThemeManager = false;

        /// <summary>
        /// Default color tolerance.
        /// </summary>
        public static uint DefaultColorTolerance = 10;

        /// <summary>
        /// It's from USM IPP SDK.
        /// </summary>
        public struct CFA_MESSAGE_BOX_INFO
        {
            /// <summary>
            /// C# structs default to sequential layout, so field order here fixes the native
            /// layout: the handle first, then two pointers to null-terminated UTF-16 strings as
            /// declared by LPWStr.
            /// </summary>
            public IntPtr hParent;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pszPdtType;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pszTitle;
        }

        /// <summary>
        /// Pinnacle Notification params
        /// </summary>
        public enum PinnacleNotificationParam
        {
            /// <summary>
            /// Each member carries an explicit number, so its integer value stays fixed if members
            /// are reordered or inserted.
            /// </summary>
            start = 0,
            close = 1,
            purchase = 2,
            export = 3,
            expired = 4,
            scheduled = 5,
            PinnacleTrialIsGoingToExpire14 = 6
        }

        #region Native imports

        /// <summary>
        /// GetActiveWindow
        /// </summary>
        /// <returns>IntPtr</returns>
        [DllImport("user32.dll")]
        public static extern IntPtr GetActiveWindow();

        /// <summary>
        /// User32.dll, ShowWindow
        /// </summary>
        /// <param name="hWnd">IntPtr</param>
        /// <param name="nCmdShow">int</param>
        /// <returns>int</returns>
        [DllImport("User32.dll")]
        private static extern int ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// From USM IPP SDK
        /// </summary>
        /// <param name="pszProductCode">The unique identifier for the product</param>
        /// <param name="pszProductName">The name of the product</param>
        /// <param name="pszFeatureName">The unique identifier name for the feature</param>
        /// <param name="pszCDKey">The case sensitive CD key of the product</param>
        /// <param name="pszLanguage">The language code for the language in which the application is being used</param>
        /// <param name="pszActiveType">The USM activate type for determining where the CD key resides</param>
        /// <returns>true if active else false</returns>
        [DllImport("FeatureActivate.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool CFA_IsActivated(
                    [MarshalAs(UnmanagedType.LPWStr)] string pszProductCode,
                    [MarshalAs(UnmanagedType.LPWStr)] string pszProductName,
                    [MarshalAs(UnmanagedType.LPWStr)] string pszFeatureName,
                    [MarshalAs(UnmanagedType.LPWStr)] string pszCDKey,
                    [MarshalAs(UnmanagedType.LPWStr)] string pszLanguage,
                    [MarshalAs(UnmanagedType.LPWStr)] string pszActiveType);

        /// <summary>
        /// C# declaration to avoid Marshalling error on InternetGetConnectedState for .NET.
        /// </summary>
        /// <param name="dwFlag">The retrieved connection description</param>
        /// <param name="dwReserved">This option is reserved and must be zero.</param>
        /// <returns>If the function succeeds, it returns true. If the function fails, it returns false. </returns>
        /// <remarks>
        /// http://msdn2.microsoft.com/en-us/library/aa384702.aspx 
        /// http://www.pinvoke.net/default.aspx/wininet/InternetGetConnectedState.html
        /// </remarks> 
        [DllImport("winInet.dll")]
        private static extern bool InternetGetConnectedState(ref int dwFlag, int dwReserved);
        #endregion
    }
}
