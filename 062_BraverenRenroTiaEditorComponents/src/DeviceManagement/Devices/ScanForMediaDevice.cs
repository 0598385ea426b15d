/*
 * Virtual entry for scanning folders for media. It forwards the volume detector's DeviceChanged as
 * its own. It also offers two checks for a scan: whether a folder may be entered, judged by the
 * hidden attribute and deny rules, and whether a file has an allowed extension and is not hidden.
 * Refresh raises its own Refreshed event rather than the base DeviceRefresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Security.AccessControl;
using System.Security.Principal;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Detectors;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Hook;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices
{
    public class ScanForMediaDevice : VirtualDevice
    {
        VolumeDeviceDetector _volumeDeviceDetector;

        /// <summary>
        /// Compared against Path.GetExtension in lower case, so entries must be lower case and
        /// include the dot, such as ".jpg".
        /// </summary>
        List<String> _validExtensions;

        public ScanForMediaDevice(String name, String identifier, VolumeDeviceDetector volumeDeviceDetector)
            : base(name, identifier)
        {
            _validExtensions = new List<String>();
            _volumeDeviceDetector = volumeDeviceDetector;
            // Any change the volume detector reports reaches listeners of this device as
            // DeviceChanged.
            _volumeDeviceDetector.DeviceChanged += new EventHandler(OnVolumeDeviceDetectorDeviceChanged);
        }

        public override DeviceGroup Group
        {
            get { return DeviceGroup.VirtualDeviceGroup; }
        }

        public override Api.Import.DeviceManagement.DeviceType Type
        {
            get { return Api.Import.DeviceManagement.DeviceType.ScanForMedia; }
        }

        override public Boolean OnlyItemsWorkable
        {
            get { return false; }
        }

        public List<String> ValidExtensions
        {
            get { return _validExtensions; }
            set { _validExtensions = value; }
        }

        void OnVolumeDeviceDetectorDeviceChanged(object sender, EventArgs e)
        {
            RaiseDeviceChanged();
        }

        public Boolean IsDirectoryAccessAllowed(String folderPath)
        {
            DirectoryInfo info = new DirectoryInfo(folderPath);
            // Hidden folders are refused except drive roots. "C:\" has a FullName of length 3 and
            // passes even when hidden, while a hidden "C:\Temp" is refused.
            if ((info.Attributes & FileAttributes.Hidden) != 0 &&
                info.FullName.Length > 3)
                return false;

            try
            {
                DirectorySecurity security = Directory.GetAccessControl(folderPath);

                // Any Deny rule, explicit or inherited, for any account or right, makes the folder
                // count as inaccessible.
                foreach (FileSystemAccessRule rule in security.GetAccessRules(true, true, typeof(NTAccount)))
                    if (rule.AccessControlType == AccessControlType.Deny)
                        return false;
            }
            catch (UnauthorizedAccessException)
            {
                // Being unable to read the access rules counts as no access.
                return false;
            }
            catch (PlatformNotSupportedException)
            {
                // Where the platform keeps no access lists (Mono on Linux), no rule can deny.
            }

            return true;
        }

        public Boolean IsValidImportFile(String filePath)
        {
            try
            {
                // Exceptions other than the three caught below propagate to the caller.
                if (_validExtensions.Contains(Path.GetExtension(filePath).ToLower()))
                {
                    if ((File.GetAttributes(filePath) & FileAttributes.Hidden) != 0)
                        return false;

                    return true;
                }

                return false;
            }
            catch (DirectoryNotFoundException)
            {
                return false;
            }
            catch (PathTooLongException)
            {
                return false;
            }
            catch (FileNotFoundException)
            {
                return false;
            }
        }

        public event EventHandler Refreshed;
        public override void Refresh()
        {
            // base.Refresh is not called, so DeviceRefresh is never raised for this device.
            if (Refreshed != null)
                Refreshed(this, EventArgs.Empty);
        }
    }
}
