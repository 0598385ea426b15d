/*
 * Holds the export settings as named entries in a property bag and exposes them as typed
 * properties: target file and folder paths, automatic naming, post-export trigger flags, and the
 * last export result. The constructor works out default folders from the operating system, falling
 * back to the root of the system drive. It then builds the bag, assigns it, and checks the folder
 * paths, replacing any that are empty, relative or missing with those defaults. Every bag-backed
 * setter raises PropertyChanged only when the value really changes. TempFilePath lives in a plain
 * field outside the bag, and Shutdown calls ApplyChanges before the base shutdown.
 */
using Braveren.AppFramework;
using Braveren.RenroTia.EditorComponents.ControlPanelComponents;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Braveren.RenroTia.EditorComponents.Export.ExportControlPanel
{
    /// <summary>
    /// Export related settings holder 
    /// </summary>
    public class ExportControlPanelModel : InspectorControlPanelModel, IExportControlPanelModel
    {
        /// <summary>
        /// Backing field for TempFilePath; it starts as null and is not an entry of the property
        /// bag.
        /// </summary>
        private String _tempFilePath = null;

        /// <summary>
        /// Keys of the bag entries; each typed property looks its entry up by one of these, so each
        /// key must match the id given to AddProperty in the constructor.
        /// </summary>
        private readonly String _lastExportResultId = "last_export_result";
        private readonly String _targetFilePathId = "target_file_path";
        private readonly String _targetVideoFolderPathId = "target_video_folder_path";
        private readonly String _targetAudioFolderPathId = "target_audio_folder_path";
        private readonly String _enableAutonamingId = "enable_autonaming_id";
        private readonly String _traggerAcousticNotificationId = "trigger_acoustic_notification";
        private readonly String _traggerPCShutdownId = "trigger_pc_shutdown";
        private readonly String _traggerOpenResultFolderId = "trigger_open_result_folder";
        private readonly String _traggerAddToDatabaseId = "trigger_add_to_database";
        private readonly String _targetMyDVDFolderPathId = "target_mydvd_folder_path";
        /// <summary>
        /// Fixed identity returned by Id, the same for every instance of this panel.
        /// </summary>
        private readonly Guid _guid = new Guid("{C169F325-6368-4B56-8A5A-D83F22D1CDC1}");

        #region Explicit folder path api's
        /// <summary>
        /// Interop declaration for the shell folder lookup; it returns 0 on success and writes the
        /// path into the StringBuilder passed in, which the constructor creates with a capacity of
        /// 600 characters.
        /// </summary>
        [DllImport("shfolder.dll", CharSet = CharSet.Unicode)]
        public static extern int SHGetFolderPath(IntPtr owner, int folder, IntPtr token, int flags, StringBuilder path);
        #endregion

        public override Guid Id
        {
            get { return this._guid; }
        }

        /// <summary>
        /// Property provides the "AutoNaming" option
        /// </summary>
        public bool EnableAutonaming
        {
            // A missing bag entry reads as false, so the getter never fails on an absent key.
            get
            {
                var prop = GetBagProperty<ValuePropertyBool>(_enableAutonamingId);
                return prop != null && prop.Value;
            }

            set
            {
                // The setter uses the looked-up entry without a null check, so the entry must
                // already be in the bag, as the constructor arranges.
                var prop = GetBagProperty<ValuePropertyBool>(_enableAutonamingId);
                // Assigning the value the entry already holds changes nothing and raises no
                // PropertyChanged.
                if (prop.Value != value)
                {
                    prop.Value = value;
                    OnPropertyChanged("EnableAutonaming");
                }
            }
        }

        /// <summary>
        /// Property provides the "Add to database" option
        /// </summary>
        public bool TriggerAddToDatabase
        {
            get
            {
                // Same lookup-and-notify pattern as EnableAutonaming, keyed by the add-to-database
                // id; TriggerOpenResultFolder, TriggerPCShutdown and TriggerAcousticNotification
                // below follow it too, each with its own key and notification name.
                var prop = GetBagProperty<ValuePropertyBool>(_traggerAddToDatabaseId);
                return prop != null && prop.Value;
            }

            set
            {
                var prop = GetBagProperty<ValuePropertyBool>(_traggerAddToDatabaseId);
                if (prop.Value != value)
                {
                    prop.Value = value;
                    OnPropertyChanged("TriggerAddToDatabase");
                }
            }
        }

        /// <summary>
        /// Property provides the "Open result folder" option
        /// </summary>
        public bool TriggerOpenResultFolder
        {
            get
            {
                var prop = GetBagProperty<ValuePropertyBool>(_traggerOpenResultFolderId);
                return prop != null && prop.Value;
            }

            set
            {
                var prop = GetBagProperty<ValuePropertyBool>(_traggerOpenResultFolderId);
                if (prop.Value != value)
                {
                    prop.Value = value;
                    OnPropertyChanged("TriggerOpenResultFolder");
                }
            }
        }

        /// <summary>
        /// Property provides the "PC Shutdown" option
        /// </summary>
        public bool TriggerPCShutdown
        {
            get
            {
                var prop = GetBagProperty<ValuePropertyBool>(_traggerPCShutdownId);
                return prop != null && prop.Value;
            }

            set
            {
                var prop = GetBagProperty<ValuePropertyBool>(_traggerPCShutdownId);
                if (prop.Value != value)
                {
                    prop.Value = value;
                    OnPropertyChanged("TriggerPCShutdown");
                }
            }
        }

        /// <summary>
        /// Property provides the "Acoustic notification" option
        /// </summary>
        public bool TriggerAcousticNotification
        {
            get
            {
                var prop = GetBagProperty<ValuePropertyBool>(_traggerAcousticNotificationId);
                return prop != null && prop.Value;
            }

            set
            {
                var prop = GetBagProperty<ValuePropertyBool>(_traggerAcousticNotificationId);
                if (prop.Value != value)
                {
                    prop.Value = value;
                    OnPropertyChanged("TriggerAcousticNotification");
                }
            }
        }

        /// <summary>
        /// Property provides the target path to store the exported file 
        /// </summary>
        public String TargetFilePath
        {
            get
            {
                var prop = GetBagProperty<ValuePropertyString>(_targetFilePathId);
                // A missing entry reads as string.Empty rather than null; a present entry returns
                // whatever string it holds.
                return prop == null ? string.Empty : prop.Value;
            }

            set
            {
                var prop = GetBagProperty<ValuePropertyString>(_targetFilePathId);
                // String != compares contents, so assigning an equal path in a new string instance
                // raises no notification.
                if (prop.Value != value)
                {
                    prop.Value = value;
                    OnPropertyChanged("TargetFilePath");
                }
            }
        }

        /// <summary>
        /// Property provides the temp path to store the exported file 
        /// </summary>
        public String TempFilePath
        {
            // Plain field property: it is not stored in the bag, so it is not one of the entries
            // the constructor builds.
            get { return _tempFilePath; }
            set
            {
                if (_tempFilePath != value)
                {
                    _tempFilePath = value;
                    OnPropertyChanged("TempFilePath");
                }
            }
        }

        /// <summary>
        /// Property provides the target path to store the exported Video file 
        /// </summary>
        public String TargetVideoFolderPath
        {
            get
            {
                var prop = GetBagProperty<ValuePropertyString>(_targetVideoFolderPathId);
                // Like TargetFilePath, a missing entry reads as an empty string; the constructor
                // checks below depend on that to spot an unset folder.
                return prop == null ? string.Empty : prop.Value;
            }

            set
            {
                var prop = GetBagProperty<ValuePropertyString>(_targetVideoFolderPathId);
                if (prop.Value != value)
                {
                    prop.Value = value;
                    OnPropertyChanged("TargetVideoFolderPath");
                }
            }
        }

       /// <summary>
        /// Property provides the target path to store the exported MyDVD disc data 
        /// </summary>
        public String TargetMyDVDFolderPath
        {
            get
            {
                var prop = GetBagProperty<ValuePropertyString>(_targetMyDVDFolderPathId);
                return prop == null ? string.Empty : prop.Value;
            }

            set
            {
                var prop = GetBagProperty<ValuePropertyString>(_targetMyDVDFolderPathId);
                if (prop.Value != value)
                {
                    prop.Value = value;
                    OnPropertyChanged("TargetMyDVDFolderPath");
                }
            }
        }

   
       /// <summary>
        /// Property provides the target path to store the exported Audio file 
        /// </summary>
        public String TargetAudioFolderPath
        {
            get
            {
                var prop = GetBagProperty<ValuePropertyString>(_targetAudioFolderPathId);
                return prop == null ? string.Empty : prop.Value;
            }

            set
            {
                var prop = GetBagProperty<ValuePropertyString>(_targetAudioFolderPathId);
                if (prop.Value != value)
                {
                    prop.Value = value;
                    OnPropertyChanged("TargetAudioFolderPath");
                }
            }
        }

        /// <summary>
        /// Property provides the last result of the burning workflow
        /// </summary>
        public ExportResult LastExportResult
        {
            get
            {
                var prop = GetBagProperty<ValuePropertyItemList>(_lastExportResultId);
                // The selected index of the item list is cast straight to ExportResult, with 0
                // when the entry is missing; this matches the enum only while its values run 0, 1,
                // 2 and so on in the order Enum.GetValues lists them, because that is the order
                // the items were added.
                return (ExportResult)(prop == null ? 0 : prop.SelectedItem);
            }

            set
            {
                var prop = GetBagProperty<ValuePropertyItemList>(_lastExportResultId);
                // Stores the enum's integer value as the selected index, the inverse of the
                // getter's cast.
                if (prop.SelectedItem != (int)value)
                {
                    prop.SelectedItem = (int)value;
                    OnPropertyChanged("LastExportResult");
                }
            }
        }


        /// <summary>
        /// Computes three default folders, builds the bag with them, assigns it, and then replaces
        /// any invalid folder path with its default.
        /// </summary>
        public ExportControlPanelModel()
        {
            // The system folder, its root serves as fallback
            string defCustomFilePath = Environment.GetFolderPath(Environment.SpecialFolder.System);

            #region Gets default folder "Video"
            // Buffer for the shell call below; defExportFolderPath stays empty unless the call
            // succeeds.
            StringBuilder sb = new StringBuilder(600);
            string defExportFolderPath = string.Empty;

            // Only a zero return counts as success; on any other result the empty string fails the
            // drive check below and the default falls back.
            int intResult = SHGetFolderPath(IntPtr.Zero, 0x000E,
                                IntPtr.Zero, 0, sb);
            if (((uint)intResult == 0))
                defExportFolderPath = sb.ToString();

            // Fallback example: if the system folder is C:\Windows\System32, Path.GetPathRoot
            // gives C:\, and that root becomes the default export folder.
            if (!FileUtil.IsDrivePathValid(defExportFolderPath))
                defExportFolderPath = Path.GetPathRoot(defCustomFilePath);
            #endregion

            #region Gets default folder "Music"
            // The user's music folder, with the same fallback to the root of the system drive.
            string defAudioExportFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic); 
            if (!FileUtil.IsDrivePathValid(defAudioExportFolderPath))
                defAudioExportFolderPath = Path.GetPathRoot(defCustomFilePath);
            #endregion

            #region Gets default folder "My Videos"

            // The user's videos folder with a subfolder added; if the videos folder is invalid the
            // system drive root is used, and if the subfolder cannot be created the videos folder
            // itself is used.
            String MyDVDOutputPath = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
            if (!FileUtil.IsDrivePathValid(MyDVDOutputPath))
            {
                // If this folder is not a valid one then using a root folder
                MyDVDOutputPath = Path.GetPathRoot(defCustomFilePath);
            }
            else
            {
                // The subfolder name is joined with a literal backslash, so it assumes Windows
                // path separators.
                MyDVDOutputPath = MyDVDOutputPath + "\\Pinnacle MyDVD";
                if (!Directory.Exists(MyDVDOutputPath))
                {
                    try
                    {
                        // Runs only when the folder is missing; any exception from creating it is
                        // caught and the path drops back to the videos folder.
                        Directory.CreateDirectory(MyDVDOutputPath);
                    }
                    catch (Exception)
                    {
                        // The folder could not be created, falling back to the videos folder
                        MyDVDOutputPath = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
                    }
                }
            }
            #endregion

            // One bag holds every export setting; each entry's id is one of the key fields, which
            // the typed properties use to find it.
            var exportSettings = new ValuePropertyBag();

            // Set a Property Bag Name
            exportSettings.Name = "ExportSettings";

            // Now add some value properties to it
            exportSettings.AddProperty(
                new ValuePropertyString(_targetFilePathId,
                                        "Traget File Name", "Hint",
                                        "Default.dat", true, true, false, false, "defaultfolderpath"));

            exportSettings.AddProperty(
                new ValuePropertyBool(_enableAutonamingId,
                                      "Autonaming Id", "Hint", true, true, true, false));

            exportSettings.AddProperty(
                new ValuePropertyBool(_traggerAcousticNotificationId,
                                      "Trigger acoustic notification", "Hint", false, true, true, false));

            exportSettings.AddProperty(
                new ValuePropertyBool(_traggerAddToDatabaseId,
                                      "Trigger add to database", "Hint", false, true, true, false));

            // This call passes no hint string, so it binds to a different ValuePropertyBool
            // constructor overload than its neighbours.
            exportSettings.AddProperty(
                new ValuePropertyBool(_traggerOpenResultFolderId,
                                      "Trigger aopen result folder", false, true, true, false));

            exportSettings.AddProperty(
                new ValuePropertyBool(_traggerPCShutdownId,
                                      "Trigger PC shutdown", "Hint", false, true, true, false));

            exportSettings.AddProperty(
                new ValuePropertyString(_targetVideoFolderPathId,
                                        "Traget Video Folder Directory", "Hint",
                                        defExportFolderPath, true, true, false, false, "defaultfolderpath"));

            exportSettings.AddProperty(
                new ValuePropertyString(_targetAudioFolderPathId,
                                        "Traget Audio Folder Directory", "Hint",
                                        defAudioExportFolderPath,
                                        true, true, false, false, "defaultfolderpath"));

            exportSettings.AddProperty(
                new ValuePropertyString(_targetMyDVDFolderPathId,
                                        "Traget MyDVD Folder Directory", "Hint",
                                        MyDVDOutputPath, true, true, false, false, "defaultfolderpath"));

            // Item list for the last export result, filled with one entry per ExportResult value.
            var valueFlags = new ValuePropertyItemList(_lastExportResultId,
                                                       "Export Result", "Hint", true, true, false);
            foreach (ExportResult value in Enum.GetValues(typeof(ExportResult)))
            {
                // TypeDescriptor's enum converter turns each value into its name, so the item text
                // matches the enum member name.
                valueFlags.AddItem(TypeDescriptor.GetConverter(value).ConvertToString(value));
            }
            // Index 0 selected, so LastExportResult reads as the enum value at position 0 until it
            // is set.
            valueFlags.SelectedItem = 0;

            exportSettings.AddProperty(valueFlags);

            // Assigned before the path checks, which read and write the entries through the typed
            // properties.
            PropertyBag = exportSettings;

            // Simple check on paths
            // If the path is not valid or doesn't exist then we use the default one
            try
            {
                // A path is replaced by its default when it is empty, not rooted, or not an
                // existing directory; for example, a stored relative value such as "Videos" fails
                // IsPathRooted and is reset.
                if (string.IsNullOrEmpty(TargetVideoFolderPath) ||
                    !Path.IsPathRooted(TargetVideoFolderPath) ||
                    !Directory.Exists(TargetVideoFolderPath))
                    TargetVideoFolderPath = defExportFolderPath;

                if (string.IsNullOrEmpty(TargetAudioFolderPath) ||
                    !Path.IsPathRooted(TargetAudioFolderPath) ||
                    !Directory.Exists(TargetAudioFolderPath))
                    TargetAudioFolderPath = defAudioExportFolderPath;

                // The fallback here is MyDVDOutputPath as worked out above, which may be the
                // created subfolder, the videos folder or a drive root.
                if (string.IsNullOrEmpty(TargetMyDVDFolderPath) ||
                    !Path.IsPathRooted(TargetMyDVDFolderPath) ||
                    !Directory.Exists(TargetMyDVDFolderPath))
                    TargetMyDVDFolderPath = MyDVDOutputPath;
            }
            catch(IOException)
            {
                // May throw IOException on the disabled network drivers -> just ignore the exception
            }
        }

        public string Description
        {
            get { return "Export control panel"; }
        }

        /// <summary>
        /// ApplyChanges runs first, so the current values are applied before the base class shuts
        /// the panel down.
        /// </summary>
        public override Boolean Shutdown()
        {
            ApplyChanges();
            return base.Shutdown();
        }
    }
}
