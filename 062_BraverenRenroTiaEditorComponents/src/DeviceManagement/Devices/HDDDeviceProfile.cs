using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices
{
    /// <summary>
    /// Persistent collection of identification strings for HDD devices to speed up detection.
    /// File HDDDeviceProfile.xml resides in the current directory.
    /// </summary>
    class HDDDeviceProfile
    {
        /// <summary>
        /// The Constructor
        /// </summary>
        public HDDDeviceProfile()
        {
            _hddCamcorderNames = new List<string>();
            _usbStillCameraNames = new List<string>();
        }

        private List<string> _usbStillCameraNames;

        /// <summary>
        /// A collection of strings containting USB Still Camera names.
        /// </summary>
        public string[] UsbStillCameraNames
        {
            // Returns a copy, so callers cannot alter the stored list.
            get { return _usbStillCameraNames.ToArray(); }
        }

        private List<string> _hddCamcorderNames;

        /// <summary>
        /// A collection of strings containing HDD Camcorder names
        /// </summary>
        public string[] HddCamcorderNames
        {
            get { return _hddCamcorderNames.ToArray(); }
        }

        /// <summary>
        /// Set default values.
        /// </summary>
        public void SetDefault()
        {
            // Replaces any loaded names with exactly one entry per list.
            _hddCamcorderNames.Clear();
            _hddCamcorderNames.Add("Camcorder");

            _usbStillCameraNames.Clear();
            _usbStillCameraNames.Add("DIGITAL_CAMERA");
        }

        /// <summary>
        /// Load the data from the HDDDeviceProfile.xml file.
        /// </summary>
        public bool Load()
        {
            bool success = false;

            // The path depends on the process working directory, not the executable's folder.
            string localPath = Directory.GetCurrentDirectory();
            FileInfo file = new FileInfo(string.Format("{0}\\HDDDeviceProfile.xml", localPath));
            if (file.Exists)
            {
                string xmlFileText = string.Empty;
                using (StreamReader reader = file.OpenText())
                {
                    xmlFileText = reader.ReadToEnd();
                    reader.Close();
                }

                // An empty file counts as a failed load, so the caller can fall back to
                // SetDefault.
                if (xmlFileText != string.Empty)
                {
                    try
                    {
                        XmlDocument document = new XmlDocument();
                        document.LoadXml(xmlFileText);

                        // The list is cleared only after the XML parses; a malformed file leaves
                        // the previous names untouched.
                        _usbStillCameraNames.Clear();
                        // XPath '//' matches Name elements at any depth under USBStillCameraName,
                        // so nested groupings still load.
                        var usbStillCameraNodeList = document.SelectNodes("HDDDeviceProfile/USBStillCameraName//Name");
                        foreach (XmlNode node in usbStillCameraNodeList)
                        {
                            _usbStillCameraNames.Add(node.InnerText);
                        }

                        // If this query throws after the USB list was refilled, the USB names stay
                        // updated while the camcorder names keep their old values.
                        _hddCamcorderNames.Clear();
                        var hddCamcorderNodeList = document.SelectNodes("HDDDeviceProfile/HDDCamcorderName//Name");
                        foreach (XmlNode node in hddCamcorderNodeList)
                        {
                            _hddCamcorderNames.Add(node.InnerText);
                        }

                        success = true;
                    }
                    catch { }
                }
            }

            return success;
        }
    }
}
