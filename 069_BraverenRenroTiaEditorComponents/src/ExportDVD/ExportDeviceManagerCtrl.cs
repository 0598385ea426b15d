/*
 * Forwards the Windows device-change messages of a WPF window to the export engine's device
 * manager. Initialize looks up the device manager and hooks the window's message loop, and
 * Shutdown unhooks it and drops both references, so the two calls must be paired. A volume's
 * arrival or removal is reported by drive letter, as a medium change or a device change depending
 * on the broadcast's flags. Any other arrival or removal makes the device manager rescan.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using Braveren.AppFramework;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.Export.ExportDVD
{
    /// <summary>
    /// Passes the window's device notifications (a disc drive or medium that arrives or goes) to
    /// the export engine's device manager, so its writer list stays current.
    /// </summary>
    public class ExportDeviceManagerCtrl : Api.IExportDeviceManagerCtrl
    {
        /// <summary>
        /// These are Win32 message and DBT_ event values. The offsets read below follow the
        /// DEV_BROADCAST_VOLUME layout: device type at 4, unit mask at 12, flags at 16.
        /// </summary>
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const int DBT_DEVTYP_VOLUME = 2;
        private const short DBTF_MEDIA = 1;

        private HwndSource _hwndSource;
        private IDeviceManagerControl _deviceManager;

        public string Description
        {
            get { return "Export device manager control"; }
        }

        public void Initialize(HwndSource hwndSource)
        {
            IExportModuleManager moduleManager = PublicInterface.Get<IExportModuleManager>();
            // Without a module manager the hook is still added, but WndProc ignores every message
            // while _deviceManager is null.
            _deviceManager = moduleManager == null ? null : moduleManager.GetManagerControl();
            _hwndSource = hwndSource;
            if (_hwndSource != null)
                _hwndSource.AddHook(WndProc);
        }

        public void Shutdown()
        {
            if (_hwndSource != null)
                _hwndSource.RemoveHook(WndProc);
            _hwndSource = null;
            _deviceManager = null;
        }

        /// <summary>
        /// A volume's arrival or removal names its drive; any other device change rescans.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg != WM_DEVICECHANGE || _deviceManager == null)
                return IntPtr.Zero;
            int eventType = wParam.ToInt32();
            string drive = GetDrive(lParam);
            // The flags word is acted on only when GetDrive found a volume, so this offset matches
            // the structure it is read from.
            bool isMedia = lParam != IntPtr.Zero && (Marshal.ReadInt16(lParam, 16) & DBTF_MEDIA) != 0;
            if (drive != null && (eventType == DBT_DEVICEARRIVAL || eventType == DBT_DEVICEREMOVECOMPLETE))
            {
                NotifyReason reason = eventType == DBT_DEVICEARRIVAL ? NotifyReason.Mounted : NotifyReason.Removed;
                if (isMedia)
                    _deviceManager.NotifyMediaChanged(reason, drive);
                else
                    _deviceManager.NotifyDeviceChanged(reason, drive);
            }
            else if (eventType == DBT_DEVICEARRIVAL || eventType == DBT_DEVICEREMOVECOMPLETE)
            {
                _deviceManager.Rescan();
            }
            // handled stays false and zero is returned, so later hooks and the window still see
            // the message.
            return IntPtr.Zero;
        }

        /// <summary>
        /// The first drive of a DEV_BROADCAST_VOLUME's unit mask, as "E:\"; null for other devices.
        /// </summary>
        private static string GetDrive(IntPtr lParam)
        {
            if (lParam == IntPtr.Zero || Marshal.ReadInt32(lParam, 4) != DBT_DEVTYP_VOLUME)
                return null;
            int unitMask = Marshal.ReadInt32(lParam, 12);
            // Only the lowest set bit counts: a mask of 0x14 (C and E) gives "C:\".
            for (int i = 0; i < 26; i++)
            {
                if ((unitMask & (1 << i)) != 0)
                    return (char)('A' + i) + ":\\";
            }
            return null;
        }
    }
}
