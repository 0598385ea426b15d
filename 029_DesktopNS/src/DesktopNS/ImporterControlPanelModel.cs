/*
 * Builds and serves the import settings page of a control panel as a property bag of entries keyed
 * by string IDs: root folders and subfolder rules for video, audio, images and projects, a
 * snapshot folder and format, an item asset type, and scene-detection and stop-motion entries that
 * are added only when their features are on. The constructor builds the default bag through
 * GetDefaultBag, puts system folders in place of root paths it cannot use, and publishes the model
 * in the framework's PublicInterface registry. The typed properties read and write bag entries by
 * ID and raise change notifications. Two handlers respond to edits in the bag: they refresh tool
 * tips, check write access for the stop-motion folder, show a custom-subfolder text box only when
 * the matching list selects Custom, and report unsaved changes. Reset, import of previous-version
 * settings, and saving on shutdown all work on this same bag.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using SHFolder;
using System.Runtime.InteropServices;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;
using PropertyChangedEventHandler = System.ComponentModel.PropertyChangedEventHandler;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents;
using Braveren.RenroTia.ElromexTools;
using Desktop;
using Braveren.RenroTia.EditorComponents.ControlPanelComponents;
using Braveren.RenroTia.Api.Import;
using ImportManagement = Braveren.RenroTia.Api.Import.ImportManagement;
using Braveren.RenroTia.Api.CyriRel;


namespace DesktopNS
{
    /// <summary>
    /// GetBagProperty, PropertyBag, OnPropertyChanged and ApplyChanges are called here without
    /// qualification and come from InspectorControlPanelModel. Every typed property below depends
    /// on PropertyBag already holding the bag that the constructor assigns.
    /// </summary>
    class ImporterControlPanelModel : InspectorControlPanelModel, IImporterControlPanelModel, IPublicInterface
    {
        /// <summary>
        /// Snapshot3DFormat returns this fixed extension. It is kept outside the bag, so a reset, a
        /// save or a previous-version load never changes it.
        /// </summary>
        private readonly string _shapshot3Dformat = "jps";
        /// <summary>
        /// IDs of the header label and description text. Both are non-serializable entries, and no
        /// handler or getter looks them up again.
        /// </summary>
        static string ValuePropertyHeaderId = "ValuePropertyHeader";
        static string ValuePropertyTextId = "ValuePropertyText";
        /// <summary>
        /// Each ID does three jobs: it is the bag key, it is the notification name that the setters
        /// pass to OnPropertyChanged, and it is what the handlers and LoadPrevVersionSettings match
        /// by exact string. Changing a value here breaks all three matches and the match with
        /// settings that were saved earlier.
        /// </summary>
        private static readonly string _targetVideoPathId = "target_video_path";
        private static readonly string _targetAudioPathId = "target_audio_path";
        private static readonly string _targetImagePathId = "target_image_path";
        private static readonly string _targetProjectPathId = "target_procect_path";

        /// <summary>
        /// Subfolder path IDs. Each is the text entry that ItemFolderTypeChanging shows or hides
        /// according to the subfolder type list of the same kind.
        /// </summary>
        private static readonly string _targetVideoSubfolderPathId = "target_video_subfolder_path";
        private static readonly string _targetAudioSubfolderPathId = "target_audio_subfolder_path";
        private static readonly string _targetImageSubfolderPathId = "target_image_subfolder_path";
        private static readonly string _targetProjectSubfolderPathId = "target_procect_subfolder_path";

        /// <summary>
        /// Subfolder type list IDs. ItemFolderTypeChanging uses each one to find its partner path
        /// ID above.
        /// </summary>
        private static readonly string _targetVideoSubfolderTypeId = "target_video_subfolder_type";
        private static readonly string _targetAudioSubfolderTypeId = "target_audio_subfolder_type";
        private static readonly string _targetImageSubfolderTypeId = "target_image_subfolder_type";
        private static readonly string _targetProjectSubfolderTypeId = "target_procect_subfolder_type";

        /// <summary>
        /// These three entries exist only when the stop-motion feature is enabled at build time.
        /// Without them the getters fall back to empty or zero, but the setters use the looked-up
        /// entry without a null check and so need the entry to be present.
        /// </summary>
        private static readonly string _stopMotionProjectFolderId = "stopMotion_ProjectFolder";
        private static readonly string _stopMotionProjectSubFolderTypeId = "stopMotion_SubFolderTypeId";
        private static readonly string _stopMotionProjectSubFolderPathId = "stopMotion_SubFolderPathId";
        /// <summary>
        /// Added to the bag only when scene detection is enabled, so the same rule holds as for the
        /// stop-motion IDs.
        /// </summary>
        private static readonly string _sceneDetectionMethodId= "capture_scenedetect_method";

        private static readonly string _itemAssetType = "item_asset_type";

        /// <summary>
        /// The snapshot folder and format entries are added on every build. SnapshotPath reads its
        /// entry without a null check.
        /// </summary>
        private static readonly string _snapshotFolderId = "SnapshotFolder";
        private static readonly string _snapshotFormatId = "SnapshotFormat";
        /// <summary>
        /// Fixed identity of this panel. LoadPrevVersionSettings builds its settings key from it as
        /// "InspectorModel_" followed by this value.
        /// </summary>
        private static readonly Guid _guid = new Guid("{A1960396-AD7E-407e-ADA8-9B2133098EDD}");

        /// <summary>
        /// Set only as the constructor's last step. The handler calls made inside GetDefaultBag
        /// therefore pass false to SetToolTip, and later edits pass true.
        /// </summary>
        private Boolean _isCreated = false;
        /// <summary>
        /// Makes Activate run once. It also holds back the stop-motion write-access check in
        /// ItemFolderChanging until the panel has been activated, so building the bag never shows a
        /// message box.
        /// </summary>
        private Boolean _isActivated = false;
        /// <summary>
        /// Fetched before the bag is built, because GetDefaultBag reads it to decide whether to add
        /// the feature-gated entries. A null handler leaves out both feature groups.
        /// </summary>
        private IPixieHandler _pixie;

        #region IImporterControlPanelModel

        public override Guid Id
        {
            get
            {
                return _guid;
            }
        }

        /// <summary>
        /// The getter returns an empty string when the entry is missing. The setter assumes the
        /// entry exists and, unlike the subfolder setters, stores the value without trimming it.
        /// </summary>
        public string TargetVideoPath
        {
            get
            {
                ValuePropertyString prop = GetBagProperty<ValuePropertyString>(_targetVideoPathId);

                if (prop != null)
                {
                    return prop.Value;
                }

                return string.Empty;
            }
            set
            {
                ValuePropertyString prop = GetBagProperty<ValuePropertyString>(_targetVideoPathId);

                // The setter notifies only on a real change, and it uses the bag ID as the
                // notification name, not "TargetVideoPath". ResetTargetSettings raises the C#
                // property names separately.
                if (prop.Value != value)
                {
                    prop.Value = value;
                    OnPropertyChanged(_targetVideoPathId);
                }
            }
        }

        /// <summary>
        /// Same pattern as TargetVideoPath, except that the value is trimmed before the comparison
        /// and the store.
        /// </summary>
        public string TargetVideoSubfolderPath
        {
            get
            {
                ValuePropertyString prop = GetBagProperty<ValuePropertyString>(_targetVideoSubfolderPathId);

                if (prop != null)
                {
                    return prop.Value;
                }

                return string.Empty;
            }
            set
            {
                ValuePropertyString prop = GetBagProperty<ValuePropertyString>(_targetVideoSubfolderPathId);
                // Trimming first means a change that only adds whitespace raises nothing: "  Clips
                // " is stored as "Clips", and a later "Clips " matches it. A null value throws at
                // Trim.
                string trimmed_value = value.Trim();
                if (prop.Value != trimmed_value)
                {
                    prop.Value = trimmed_value;
                    OnPropertyChanged(_targetVideoSubfolderPathId);
                }
            }
        }

        /// <summary>
        /// Audio root path; same rules as TargetVideoPath.
        /// </summary>
        public string TargetAudioPath
        {
            get
            {
                ValuePropertyString prop = GetBagProperty<ValuePropertyString>(_targetAudioPathId);

                if (prop != null)
                {
                    return prop.Value;
                }

                return string.Empty;
            }
            set
            {
                ValuePropertyString prop = GetBagProperty<ValuePropertyString>(_targetAudioPathId);

                if (prop.Value != value)
                {
                    prop.Value = value;
                    OnPropertyChanged(_targetAudioPathId);
                }
            }
        }

        /// <summary>
        /// Audio subfolder; trimmed on set, like TargetVideoSubfolderPath.
        /// </summary>
        public string TargetAudioSubfolderPath
        {
            get
            {
                ValuePropertyString prop = GetBagProperty<ValuePropertyString>(_targetAudioSubfolderPathId);

                if (prop != null)
                {
                    return prop.Value;
                }

                return string.Empty;
            }
            set
            {
                ValuePropertyString prop = GetBagProperty<ValuePropertyString>(_targetAudioSubfolderPathId);
                string trimmed_value = value.Trim();
                if (prop.Value != trimmed_value)
                {
                    prop.Value = trimmed_value;
                    OnPropertyChanged(_targetAudioSubfolderPathId);
                }
            }
        }

        /// <summary>
        /// Image root path; same rules as TargetVideoPath.
        /// </summary>
        public string TargetImagePath
        {
            get
            {
                ValuePropertyString prop = GetBagProperty<ValuePropertyString>(_targetImagePathId);

                if (prop != null)
                {
                    return prop.Value;
                }

                return string.Empty;
            }
            set
            {
                ValuePropertyString prop = GetBagProperty<ValuePropertyString>(_targetImagePathId);

                if (prop.Value != value)
                {
                    prop.Value = value;
                    OnPropertyChanged(_targetImagePathId);
                }
            }
        }

        /// <summary>
        /// Image subfolder; trimmed on set.
        /// </summary>
        public string TargetImageSubfolderPath
        {
            get
            {
                ValuePropertyString prop = GetBagProperty<ValuePropertyString>(_targetImageSubfolderPathId);

                if (prop != null)
                {
                    return prop.Value;
                }

                return string.Empty;
            }
            set
            {
                ValuePropertyString prop = GetBagProperty<ValuePropertyString>(_targetImageSubfolderPathId);
                string trimmed_value = value.Trim();
                if (prop.Value != trimmed_value)
                {
                    prop.Value = trimmed_value;
                    OnPropertyChanged(_targetImageSubfolderPathId);
                }
            }
        }

        /// <summary>
        /// Project root path. Its default comes from the localized asset folder under Documents,
        /// not from a shell media folder.
        /// </summary>
        public string TargetProjectPath
        {
            get
            {
                ValuePropertyString prop = GetBagProperty<ValuePropertyString>(_targetProjectPathId);
                if (prop != null)
                {
                    return prop.Value;
                }

                return string.Empty;
            }
            set
            {
                ValuePropertyString prop = GetBagProperty<ValuePropertyString>(_targetProjectPathId);

                if (prop.Value != value)
                {
                    prop.Value = value;
                    OnPropertyChanged(_targetProjectPathId);
                }
            }
        }

        /// <summary>
        /// Project subfolder; trimmed on set.
        /// </summary>
        public string TargetProjectSubfolderPath
        {
            get
            {
                ValuePropertyString prop = GetBagProperty<ValuePropertyString>(_targetProjectSubfolderPathId);
                if (prop != null)
                {
                    return prop.Value;
                }

                return string.Empty;
            }
            set
            {
                ValuePropertyString prop = GetBagProperty<ValuePropertyString>(_targetProjectSubfolderPathId);
                string trimmed_value = value.Trim();
                if (prop.Value != trimmed_value)
                {
                    prop.Value = trimmed_value;
                    OnPropertyChanged(_targetProjectSubfolderPathId);
                }
            }
        }

        /// <summary>
        /// The selected index is cast straight to SubfolderType. The list was filled from
        /// Enum.GetValues in value order, so index i gives the i-th value, and this matches only
        /// while the enum's values run 0, 1, 2 and so on.
        /// </summary>
        public Braveren.RenroTia.Api.Import.ImportManagement.SubfolderType TargetVideoSubfolderType
        {
            get
            {
                ValuePropertyItemList prop = GetBagProperty<ValuePropertyItemList>(_targetVideoSubfolderTypeId);
                if (prop != null)
                {
                    return (Braveren.RenroTia.Api.Import.ImportManagement.SubfolderType)prop.SelectedItem;
                }

                // A missing entry gives the enum's zero value.
                return 0;
            }
            set
            {
                ValuePropertyItemList prop = GetBagProperty<ValuePropertyItemList>(_targetVideoSubfolderTypeId);
                // The setter writes the enum as an index, the reverse of the getter's cast, and
                // notifies under the bag ID only when the index changes.
                if (prop.SelectedItem != (int)value)
                {
                    prop.SelectedItem = (int)value;
                    OnPropertyChanged(_targetVideoSubfolderTypeId);
                }
            }
        }

        /// <summary>
        /// Image subfolder type; same index-to-enum mapping as TargetVideoSubfolderType.
        /// </summary>
        public Braveren.RenroTia.Api.Import.ImportManagement.SubfolderType TargetImageSubfolderType
        {
            get
            {
                ValuePropertyItemList prop = GetBagProperty<ValuePropertyItemList>(_targetImageSubfolderTypeId);
                if (prop != null)
                {
                    return (Braveren.RenroTia.Api.Import.ImportManagement.SubfolderType)prop.SelectedItem;
                }

                return 0;
            }
            set
            {
                ValuePropertyItemList prop = GetBagProperty<ValuePropertyItemList>(_targetImageSubfolderTypeId);
                if (prop.SelectedItem != (int)value)
                {
                    prop.SelectedItem = (int)value;
                    OnPropertyChanged(_targetImageSubfolderTypeId);
                }
            }
        }

        /// <summary>
        /// Audio subfolder type; same mapping.
        /// </summary>
        public Braveren.RenroTia.Api.Import.ImportManagement.SubfolderType TargetAudioSubfolderType
        {
            get
            {
                ValuePropertyItemList prop = GetBagProperty<ValuePropertyItemList>(_targetAudioSubfolderTypeId);
                if (prop != null)
                {
                    return (Braveren.RenroTia.Api.Import.ImportManagement.SubfolderType)prop.SelectedItem;
                }

                return 0;
            }
            set
            {
                ValuePropertyItemList prop = GetBagProperty<ValuePropertyItemList>(_targetAudioSubfolderTypeId);
                if (prop.SelectedItem != (int)value)
                {
                    prop.SelectedItem = (int)value;
                    OnPropertyChanged(_targetAudioSubfolderTypeId);
                }
            }
        }
        
        /// <summary>
        /// Project subfolder type; same mapping.
        /// </summary>
        public Braveren.RenroTia.Api.Import.ImportManagement.SubfolderType TargetProjectSubfolderType
        {
            get
            {
                ValuePropertyItemList prop = GetBagProperty<ValuePropertyItemList>(_targetProjectSubfolderTypeId);
                if (prop != null)
                {
                    return (Braveren.RenroTia.Api.Import.ImportManagement.SubfolderType)prop.SelectedItem;
                }

                return 0;
            }
            set
            {
                ValuePropertyItemList prop = GetBagProperty<ValuePropertyItemList>(_targetProjectSubfolderTypeId);
                if (prop.SelectedItem != (int)value)
                {
                    prop.SelectedItem = (int)value;
                    OnPropertyChanged(_targetProjectSubfolderTypeId);
                }
            }
        }

        /// <summary>
        /// Maps the selected index to SceneDetectMethod in the same way. The entry exists only with
        /// scene detection enabled, and its built-in default is index 1, while ResetSetting selects
        /// index 0.
        /// </summary>
        public Braveren.RenroTia.Api.CyriRel.SceneDetectMethod SceneDetectMethod
        {
            get
            {
                ValuePropertyItemList prop = GetBagProperty<ValuePropertyItemList>(_sceneDetectionMethodId);
                if (prop != null)
                {
                    return (SceneDetectMethod)prop.SelectedItem;
                }

                return 0;
            }
            set
            {
                ValuePropertyItemList prop = GetBagProperty<ValuePropertyItemList>(_sceneDetectionMethodId);
                if (prop.SelectedItem != (int)value)
                {
                    prop.SelectedItem = (int)value;
                    OnPropertyChanged(_sceneDetectionMethodId);
                }
            }
        }

        /// <summary>
        /// Maps the selected index to ImportItemAssetType and returns Unknown, rather than zero,
        /// when the entry is missing.
        /// </summary>
        public Braveren.RenroTia.Api.Import.ImportManagement.ImportItemAssetType ItemAssetType
        {
            get
            {
                ValuePropertyItemList prop = GetBagProperty<ValuePropertyItemList>(_itemAssetType);
                if (prop != null)
                {

                    return (ImportManagement.ImportItemAssetType)prop.SelectedItem;
                }

                return ImportManagement.ImportItemAssetType.Unknown;
            }
            set
            {
                ValuePropertyItemList prop = GetBagProperty<ValuePropertyItemList>(_itemAssetType);
                if (prop.SelectedItem != (int)value)
                {
                    prop.SelectedItem = (int)value;
                    OnPropertyChanged(_itemAssetType);
                }
            }
        }

        #region StopMotion

        /// <summary>
        /// The setter raises two notifications, the bag ID and "StopMotionProjectFolder", so
        /// listeners on either name see the change.
        /// </summary>
        public String StopMotionProjectFolder
        {
            get
            {
                ValuePropertyString prop = GetBagProperty<ValuePropertyString>(_stopMotionProjectFolderId);

                if (prop != null)
                {
                    return prop.Value;
                }

                return string.Empty;
            }
            set
            {
                ValuePropertyString prop = GetBagProperty<ValuePropertyString>(_stopMotionProjectFolderId);

                if (prop.Value.ToString() != value)
                {
                    prop.Value = value;
                    OnPropertyChanged(_stopMotionProjectFolderId);
                    OnPropertyChanged("StopMotionProjectFolder");
                }
            }
        }

        /// <summary>
        /// Also notifies under both the bag ID and the C# property name.
        /// </summary>
        public Braveren.RenroTia.Api.Import.ImportManagement.SubfolderType StopMotionProjectSubFolderType
        {
            get
            {
                ValuePropertyItemList prop = GetBagProperty<ValuePropertyItemList>(_stopMotionProjectSubFolderTypeId);

                if (prop != null)
                {
                    return (Braveren.RenroTia.Api.Import.ImportManagement.SubfolderType)prop.SelectedItem;
                }

                return 0;
            }

            set
            {
                ValuePropertyItemList prop = GetBagProperty<ValuePropertyItemList>(_stopMotionProjectSubFolderTypeId);
                if (prop.SelectedItem != (int)value)
                {
                    prop.SelectedItem = (int)value;
                    OnPropertyChanged(_stopMotionProjectSubFolderTypeId);
                    OnPropertyChanged("StopMotionProjectSubFolderType");
                }
            }
        }

        /// <summary>
        /// Trimmed on set, like the other subfolder paths, but notifies only under the bag ID.
        /// </summary>
        public string StopMotionProjectSubFolderPath
        {
            get
            {
                ValuePropertyString prop = GetBagProperty<ValuePropertyString>(_stopMotionProjectSubFolderPathId);

                if (prop != null)
                {
                    return prop.Value;
                }

                return string.Empty;
            }
            set
            {
                ValuePropertyString prop = GetBagProperty<ValuePropertyString>(_stopMotionProjectSubFolderPathId);
                string trimmed_value = value.Trim();
                if (prop.Value != trimmed_value)
                {
                    prop.Value = trimmed_value;
                    OnPropertyChanged(_stopMotionProjectSubFolderPathId);
                }
            }
        }

        /// <summary>
        /// Composes the effective stop-motion folder from the root and the chosen subfolder kind on
        /// every read, so date-based results follow the current day. With root "D:\SM", Custom and
        /// subfolder "Take1", the result is "D:\SM\Take1". Path.Combine returns the second part
        /// alone when it is rooted.
        /// </summary>
        public string StopMotionProjectFullFolder
        {
            get
            {
                string stopMotionProjectFullFolder = StopMotionProjectFolder;

                switch (StopMotionProjectSubFolderType)
                {
                    case ImportManagement.SubfolderType.Custom:
                        {
                            // An empty custom subfolder leaves the root unchanged, because
                            // Path.Combine with an empty second part returns the first.
                            stopMotionProjectFullFolder = System.IO.Path.Combine(stopMotionProjectFullFolder, StopMotionProjectSubFolderPath);
                        }
                        break;
                    
                    case ImportManagement.SubfolderType.DateDDMMYYYY:
                    case ImportManagement.SubfolderType.DateMMDDYYYY:
                        {
                            DateTime dt = DateTime.Today;
                            string date;
                            // Both the day-first and the month-first kinds reach this same format:
                            // four-digit year, then two-digit month, then two-digit day, joined by
                            // hyphens. Month 3 and day 7 give the year followed by "-03-07".
                            date = string.Format("{0:d4}-{1:d2}-{2:d2}",
                                                    dt.Year, dt.Month, dt.Day);
                            stopMotionProjectFullFolder = System.IO.Path.Combine(stopMotionProjectFullFolder, date);
                        }
                        break;

                    case ImportManagement.SubfolderType.DateMMYYYY:
                        {
                            DateTime dt = DateTime.Today;
                            string date;
                            // The format indices are swapped so that argument 1, the year, comes
                            // first. Month 3 gives the four-digit year followed by "-03".
                            date = string.Format("{1:d4}-{0:d2}",
                                                    dt.Month, dt.Year);
                            stopMotionProjectFullFolder = System.IO.Path.Combine(stopMotionProjectFullFolder, date);
                        }
                        break;
                    case ImportManagement.SubfolderType.NoSubfolder:
                        {
                            // do nothing
                        }
                        break;
                }

                // A SubfolderType value with no case here leaves the root unchanged, just as
                // NoSubfolder does.
                return stopMotionProjectFullFolder;
            }
        }

        #endregion

        #region Snapshot
        /// <summary>
        /// Reading this property creates the folder when it is missing. A read can therefore touch
        /// the disk and throw I/O exceptions, and the setter's comparison triggers that read too.
        /// </summary>
        public String SnapshotPath
        {
            get
            {
                var folder = (GetBagProperty<ValuePropertyString>(_snapshotFolderId)).Value;
                if (!Directory.Exists(folder))
                    Directory.CreateDirectory(folder);
                return folder;
            }
            set
            {
                if (SnapshotPath != value)
                {
                    (GetBagProperty<ValuePropertyString>(_snapshotFolderId)).Value = value;
                    // The change is announced under the name "TimelineSnapshotFolder", not under
                    // the snapshot bag ID or "SnapshotPath".
                    OnPropertyChanged("TimelineSnapshotFolder");
                }
            }
        }

        /// <summary>
        /// Looked up through StringTranslator on every read, so it follows the current translation
        /// table.
        /// </summary>
        public String SnapshotFileDefaultName
        {
            get
            {
                var snapshotFileDefaultName = StringTranslator.GetString("Desktop.NewSnapshotName");
                return snapshotFileDefaultName;
            }
        }

        /// <summary>
        /// The format list was filled with Enum.GetName text in value order. Enum.GetName on the
        /// selected index therefore yields the name of the value equal to that index, and png is
        /// the fallback name.
        /// </summary>
        public String SnapshotFormat
        {
            get
            {
                ValuePropertyItemList prop = GetBagProperty<ValuePropertyItemList>(_snapshotFormatId);
                String defaultSnapshotFormat = Enum.GetName(typeof(SnapshotFormats), SnapshotFormats.png);
                String currentSnapshotFormat = Enum.GetName(typeof(SnapshotFormats), prop.SelectedItem);
                if (prop != null)
                {
                    return currentSnapshotFormat;
                }

                return defaultSnapshotFormat;
            }
        }


        public String Snapshot3DFormat
        {
            get
            {
                return _shapshot3Dformat;
            }
        }
        #endregion Snapshot
        #endregion IImporterControlPanelModel

        /// <summary>
        /// The order of steps matters. The handler must be fetched before the bag is built, the bag
        /// must be assigned before the path getters run, and _isCreated is set only after
        /// publishing.
        /// </summary>
        public ImporterControlPanelModel()
        {
            _pixie = Braveren.AppFramework.PublicInterface.Get<IPixieHandler>();
            // The three output paths are the validated system folders, kept here to replace any
            // root path that fails the checks below.
            var bag = GetDefaultBag(out string videoFolderPath, out string audioFolderPath,
                out string pictureFolderPath);
            PropertyBag = bag;
            try
            {
                // The conditions short-circuit from left to right: an empty path, a relative path,
                // a folder that does not exist, or an invalid drive each reset the root to its
                // default. A path on a drive that has been removed fails Directory.Exists and
                // falls back to the system video folder or the drive root.
                if (string.IsNullOrEmpty(TargetVideoPath) ||
                        !Path.IsPathRooted(TargetVideoPath) ||
                        !System.IO.Directory.Exists(TargetVideoPath) ||
                        !Braveren.AppFramework.FileUtil.IsDrivePathValid(TargetVideoPath))
                {
                    TargetVideoPath = videoFolderPath;
                }

                // Same validation for the audio root, with the music folder as the fallback.
                if (string.IsNullOrEmpty(TargetAudioPath) ||
                        !Path.IsPathRooted(TargetAudioPath) ||
                        !System.IO.Directory.Exists(TargetAudioPath) ||
                        !Braveren.AppFramework.FileUtil.IsDrivePathValid(TargetAudioPath))
                {
                    TargetAudioPath = audioFolderPath;
                }

                // Same validation for the image root, with the pictures folder as the fallback.
                if (string.IsNullOrEmpty(TargetImagePath) ||
                        !Path.IsPathRooted(TargetImagePath) ||
                        !System.IO.Directory.Exists(TargetImagePath) ||
                        !Braveren.AppFramework.FileUtil.IsDrivePathValid(TargetImagePath))
                {
                    TargetImagePath = pictureFolderPath;
                }
            }
            catch (IOException)
            {
                // It can happen that when for some reason a folder path is invalid.
                // Restore to the defaults
            }

            // Registers this instance so other components can fetch it with
            // PublicInterface.Get<IImporterControlPanelModel>. The catch above does not stop this
            // step, so registration happens even when a path check throws.
            Braveren.AppFramework.PublicInterface.Publish<IImporterControlPanelModel>(this);
            _isCreated = true;
        }
        /// <summary>
        /// The first activation sets the tool tips. Every later call does nothing, and the
        /// write-access check in ItemFolderChanging is enabled from then on.
        /// </summary>
        public override void OnActivate()
        {
            if (!_isActivated)
            {
                Activate();
                _isActivated = true;
            }
        }

        /// <summary>
        /// Sets tool tips for the three media roots, the snapshot folder and the stop-motion
        /// folder, and skips any entry not in the bag. Subfolder and project entries get their tool
        /// tips only through ItemFolderChanging.
        /// </summary>
        private void Activate() 
        {
            ValuePropertyBag bag = PropertyBag;
            // Set tool tip
            ValuePropertyBase thisProperty = bag.GetProperty(_targetVideoPathId);
            if (thisProperty != null)
            {
                InspectorFrameHelper.SetToolTip(thisProperty, "DesktopNS.Desktop.ControlPanel.Import.VideoAudioPhotoDirectory.ToolTip", false, false);
            }

            thisProperty = bag.GetProperty(_targetAudioPathId);
            if (thisProperty != null)
            {
                InspectorFrameHelper.SetToolTip(thisProperty, "DesktopNS.Desktop.ControlPanel.Import.VideoAudioPhotoDirectory.ToolTip", false, false);
            }

            thisProperty = bag.GetProperty(_targetImagePathId);
            if (thisProperty != null)
            {
                InspectorFrameHelper.SetToolTip(thisProperty, "DesktopNS.Desktop.ControlPanel.Import.VideoAudioPhotoDirectory.ToolTip", false, false);
            }

            thisProperty = bag.GetProperty(_snapshotFolderId);
            if (thisProperty != null)
            {
                InspectorFrameHelper.SetToolTip(thisProperty, "Desktop.SnapshotProject.ToolTip", false, false);
            }
            thisProperty = bag.GetProperty(_stopMotionProjectFolderId);
            if (thisProperty != null)
            {
                InspectorFrameHelper.SetToolTip(thisProperty, "Desktop.StopMotionProject.ToolTip", false, false);
            }
        }

        /// <summary>
        /// Registered as the change handler of every path entry, and also called directly after
        /// each path is added in GetDefaultBag. It ignores changes to anything other than "Value",
        /// picks a tool tip by ID group, runs the stop-motion write check, and then reports unsaved
        /// changes.
        /// </summary>
        private void ItemFolderChanging(Braveren.AppFramework.ValuePropertyBase sender, string propertyName)
        {
            if (!propertyName.Equals("Value"))
                return;

            if (sender.ID.Equals(_targetVideoPathId)
                || sender.ID.Equals(_targetAudioPathId)
                || sender.ID.Equals(_targetImagePathId)
                || sender.ID.Equals(_targetProjectPathId))
            {
                InspectorFrameHelper.SetToolTip(sender, "DesktopNS.Desktop.ControlPanel.Import.VideoAudioPhotoDirectory.ToolTip", true, _isCreated);
            }

            if (sender.ID.Equals(_targetVideoSubfolderPathId)
                || sender.ID.Equals(_targetAudioSubfolderPathId)
                || sender.ID.Equals(_targetImageSubfolderPathId)
                || sender.ID.Equals(_targetProjectSubfolderPathId))
            {
                InspectorFrameHelper.SetToolTip(sender, "DesktopNS.Desktop.ControlPanel.Import.AudioVideoImageSubfolder.ToolTip", false, _isCreated);
            }
            // Stays true for every entry except one case: a stop-motion folder that is back at its
            // default value.
            var dirty = true;
            if (sender.ID.Equals(_stopMotionProjectFolderId))
            {
                InspectorFrameHelper.SetToolTip(sender, "Desktop.StopMotionProject.ToolTip", true, _isCreated);
                // Notify user if app doesn't have write permission to storage path.
                // Notification would either come after app startup (restart) & reset or
                // from retaining the default path in TypeChanged/Value changed sequence. 
                // This singular block ensures notification does not trigger
                // multiple times.
                if(_isActivated)
                {
                    // Reduces the system folder to its drive root, so "C:\Windows\System32"
                    // becomes "C:\". This root is the last fallback.
                    String defaultDrivePath = Environment.GetFolderPath(Environment.SpecialFolder.System);
                    defaultDrivePath = Path.GetPathRoot(defaultDrivePath);
                    // Default storage path "Documents\Braveren" if it exists, else the drive.
                    String defaultAssetFolderPath = StringTranslator.GetString("Desktop.DocumentsBraverenPath");
                    defaultAssetFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), defaultAssetFolderPath);
                    // Repeats the asset folder computation from GetDefaultBag, so the comparison
                    // below sees the same path the bag was given. The fallback is the drive root
                    // when the drive check fails.
                    defaultAssetFolderPath = Braveren.AppFramework.FileUtil.IsDrivePathValid(defaultAssetFolderPath) ? defaultAssetFolderPath : defaultDrivePath;

                    // Checks the folder text now held in the entry, not the folder that was there
                    // before the edit.
                    bool isWriteAccessGranted = JalreVia.HasWriteRight(sender.ValueToText());
                    // On a failed check the entry is set to the asset folder itself, not to the
                    // stop-motion default below it, and the user then gets a modal message.
                    if (!isWriteAccessGranted)
                    {
                        // 1. Revert back to defaultAssetFolderPath
                        sender.TextToValue(defaultAssetFolderPath);

                        // 2. Notify user
                        string captionText = StringTranslator.GetString("Desktop.StorageSettings.StorageLocationsMessageHeader");
                        string messageText = StringTranslator.GetString("Desktop.StorageSettings.NoPermissionWarningString1") + "\r\n" + StringTranslator.GetString("Desktop.StorageSettings.NoPermissionWarningString2");
                        // The message box is owned by the application's main window and waits for
                        // OK before the handler goes on to the dirty check.
                        BraverenMessageBox.Show(Application.Current.MainWindow, messageText, captionText, MessageBoxButton.OK);
                    }
                    // An entry that reports itself as default and holds exactly the asset folder
                    // path, including one just reverted above, does not count as an unsaved
                    // change.
                    if (sender.IsDefault && (sender.ValueToText() == defaultAssetFolderPath))
                    {
                        dirty = false;
                    }
                }
            }

            if (sender.ID.Equals(_snapshotFolderId))
            {
                InspectorFrameHelper.SetToolTip(sender, "Desktop.SnapshotProject.ToolTip", true, _isCreated);
            }

            if (dirty)
            {
                // This notification name is not a bag ID. It tells listeners to re-check whether
                // the panel has unsaved changes.
                OnPropertyChanged("HasPanelUnsavedChanges");
            }
        }


        // Handler for Folder Type (Combo box) changing
        private void ItemFolderTypeChanging(Braveren.AppFramework.ValuePropertyBase sender, string propertyName)
        {
            // Registered on every list entry, including the snapshot format and scene-detection
            // lists. Those IDs match no branch below, so for them the handler only reports unsaved
            // changes.
            if (!propertyName.Equals("SelectedItem"))
                return;

            var comboItem = sender as Braveren.AppFramework.ValuePropertyItemList;
            if (comboItem == null)
                return;

            // The text entry to toggle is looked up in the list's parent bag. If there is no
            // parent bag, the handler returns before raising anything.
            var bag = comboItem.Parent as Braveren.AppFramework.ValuePropertyBag;
            if (bag == null)
                return;

            ValuePropertyBase textBoxProp = null;
            if (sender.ID.Equals(_targetVideoSubfolderTypeId))
            {
                textBoxProp = bag.GetProperty(_targetVideoSubfolderPathId);
            }
            else if (sender.ID.Equals(_targetAudioSubfolderTypeId))
            {
                textBoxProp = bag.GetProperty(_targetAudioSubfolderPathId);
            }
            else if (sender.ID.Equals(_targetImageSubfolderTypeId))
            {
                textBoxProp = bag.GetProperty(_targetImageSubfolderPathId);
            }
            else if (sender.ID.Equals(_targetProjectSubfolderTypeId))
            {
                textBoxProp = bag.GetProperty(_targetProjectSubfolderPathId);
            }
            else if (sender.ID.Equals(_stopMotionProjectSubFolderTypeId))
            {
                textBoxProp = bag.GetProperty(_stopMotionProjectSubFolderPathId);
            }

            // Unmatched list IDs leave textBoxProp null, so only the notification below runs.
            if (textBoxProp != null)
            {
                // The text box is visible only when Custom is selected. NoSubfolder and the date
                // kinds hide it, because those kinds compute their subfolder from the date or add
                // none.
                textBoxProp.Visible = (comboItem.SelectedItem == (int)Braveren.RenroTia.Api.Import.ImportManagement.SubfolderType.Custom) ? true : false;
            }
            OnPropertyChanged("HasPanelUnsavedChanges");
        }

        // Initialize default bag ; parameters output target default directories.
        private Braveren.AppFramework.ValuePropertyBag GetDefaultBag(out string videoFolderPath, out string audioFolderPath, out string pictureFolderPath)
        {
            // Builds a new bag on every call, so the constructor and LoadPrevVersionSettings each
            // get their own. The three out values are the validated media folders. The call also
            // creates the stop-motion default folder on disk, whether or not that feature is
            // enabled.
            var bag = new ValuePropertyBag { Name = "ImportSettings" };
            // Drive root of the system folder. It is the fallback for every media folder that
            // fails the drive check.
            string defaultDrivePath = Environment.GetFolderPath(Environment.SpecialFolder.System);
            defaultDrivePath = Path.GetPathRoot(defaultDrivePath);

            // Documents/Materials psth
            StringBuilder pszPath = new StringBuilder(600);
            videoFolderPath = String.Empty;
            // Asks the shell for the user's video folder through SHGetFolderPath with the MYVIDEO
            // CSIDL. A result of 0 means success; on any other result the path stays empty and
            // goes through the same drive check as the others.
            int hr = SHFolder.SHFolder.SHGetFolderPath(IntPtr.Zero, (Int32)Braveren.AppFramework.WPF.Shell.ShellAPI.CSIDL.MYVIDEO, IntPtr.Zero, 0, pszPath);
            if (hr == 0)
            {
                videoFolderPath = pszPath.ToString();
            }

            videoFolderPath = Braveren.AppFramework.FileUtil.IsDrivePathValid(videoFolderPath) ? videoFolderPath : defaultDrivePath;

            // The music and pictures folders come from Environment.GetFolderPath, and each falls
            // back to the drive root in the same way.
            audioFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
            audioFolderPath = Braveren.AppFramework.FileUtil.IsDrivePathValid(audioFolderPath) ? audioFolderPath : defaultDrivePath;

            pictureFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            pictureFolderPath = Braveren.AppFramework.FileUtil.IsDrivePathValid(pictureFolderPath) ? pictureFolderPath : defaultDrivePath;

            // Default storage path "Documents\Braveren" if it exists, else the drive.
            String defaultAssetFolderPath = StringTranslator.GetString("Desktop.DocumentsBraverenPath");
            // Personal is the user's Documents folder. The localized relative name is appended to
            // it to form the default asset folder.
            defaultAssetFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), defaultAssetFolderPath);
            defaultAssetFolderPath = Braveren.AppFramework.FileUtil.IsDrivePathValid(defaultAssetFolderPath) ? defaultAssetFolderPath : defaultDrivePath;


            var stopMotionProjectDefaultName = StringTranslator.GetString("ImportComponent.StopmotionProject.ProjectName");
            // The stop-motion default is a localized project name under the asset folder. The
            // folder is created here so the default value points at a folder that exists.
            var stopMotionProjectDefaultPath = Path.Combine(defaultAssetFolderPath, stopMotionProjectDefaultName);
            if (!Directory.Exists(stopMotionProjectDefaultPath))
            {
                Directory.CreateDirectory(stopMotionProjectDefaultPath);
            }

            // Add a header label to section importer settings, it doesn't require any update, so we won't keep any reference to it
            var vpHeader = new ValuePropertyNonSerializableLabel(ValuePropertyHeaderId, string.Empty, string.Empty, string.Empty, true, true, true, typeof(InspectorItemLabel).AssemblyQualifiedName);
            // The header is created with a non-serializable type and no reference to it is kept,
            // since nothing updates it.
            bag.Add(vpHeader);

            // Add simple text info
            var vpText = new ValuePropertyNonSerializableString(ValuePropertyTextId, string.Empty, string.Empty, StringTranslator.GetString("Desktop.Import.Description"), true, true, true, false, typeof(InspectorItemTextBlock).AssemblyQualifiedName);
            // Description text whose value is the localized import description, shown through
            // InspectorItemTextBlock.
            bag.Add(vpText);

            // Add videoAudioImageFolder
            var title = StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.Import.VideoDirectory");
            // The video root's default value is the validated shell video folder, and
            // ItemFolderChanging is its change handler.
            ValuePropertyString vpVideoPath =
                                                new ValuePropertyString(_targetVideoPathId,
                                                title,
                                                title,
                                                videoFolderPath,
                                                true, true, false, false,
                                                "defaultfolderpath",
                                                ItemFolderChanging);
            bag.AddProperty(vpVideoPath);
            // Calling the handler directly right after the add sets the initial tool tip, with
            // _isCreated still false, and raises the unsaved-changes notification.
            ItemFolderChanging(vpVideoPath, "Value");

            title = StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.Import.VideoSubfolderType");
            ValuePropertyItemList viTargetVideoSubfolderType =
                                        new ValuePropertyItemList(_targetVideoSubfolderTypeId,
                                        title,
                                        title,
                                        true, true, false,
                                        null,
                                        ItemFolderTypeChanging);
            // Adds one item per SubfolderType value, as converter text in Enum.GetValues order.
            // This fixes the index-to-enum mapping the typed getters rely on.
            foreach (Braveren.RenroTia.Api.Import.ImportManagement.SubfolderType subfolderType in Enum.GetValues(typeof(Braveren.RenroTia.Api.Import.ImportManagement.SubfolderType)))
            {
                viTargetVideoSubfolderType.AddItem(TypeDescriptor.GetConverter(subfolderType).ConvertToString(subfolderType));
            }
            // Index 0 selects the lowest SubfolderType value as the default.
            viTargetVideoSubfolderType.SelectedItem = 0;
            bag.AddProperty(viTargetVideoSubfolderType);

            title = StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.Import.VideoSubfolder");
            ValuePropertyString vpVideoSubfolderPath =
                                                new ValuePropertyString(_targetVideoSubfolderPathId,
                                                title,
                                                title,
                                                string.Empty,
                                                true, true, false, false,
                                                null,
                                                ItemFolderChanging);
            // The subfolder text entry must be in the bag before ItemFolderTypeChanging runs, or
            // the lookup through the list's parent finds nothing and the visibility stays unset.
            bag.AddProperty(vpVideoSubfolderPath);
            // Runs the path handler for the subfolder; the type handler call that follows sets
            // whether its text box starts visible.
            ItemFolderChanging(vpVideoSubfolderPath, "Value");

            // set the subfolder textbox visibility accordingly to the current subfolder type
            ItemFolderTypeChanging(viTargetVideoSubfolderType, "SelectedItem");

            // The audio, image and project groups repeat the video pattern of root, type list,
            // subfolder, and then the two handler calls, each with its own IDs and defaults.
            title = StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.Import.AudioDirectory");
            ValuePropertyString vpAudioPath =
                                                new ValuePropertyString(_targetAudioPathId,
                                                title,
                                                title,
                                                audioFolderPath,
                                                true, true, false, false,
                                                "defaultfolderpath", 
                                                ItemFolderChanging);
            bag.AddProperty(vpAudioPath);
            ItemFolderChanging(vpAudioPath, "Value");

            title = StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.Import.AudioSubfolderType");
            ValuePropertyItemList viTargetAudioSubfolderType =
                                        new ValuePropertyItemList(_targetAudioSubfolderTypeId,
                                        title,
                                        title,
                                        true, true, false,
                                        null,
                                        ItemFolderTypeChanging);
            foreach (Braveren.RenroTia.Api.Import.ImportManagement.SubfolderType subfolderType in Enum.GetValues(typeof(Braveren.RenroTia.Api.Import.ImportManagement.SubfolderType)))
            {
                viTargetAudioSubfolderType.AddItem(TypeDescriptor.GetConverter(subfolderType).ConvertToString(subfolderType));
            }
            viTargetAudioSubfolderType.SelectedItem = 0;
            bag.AddProperty(viTargetAudioSubfolderType);

            title = StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.Import.AudioSubfolder");
            ValuePropertyString vpAudioSubfolderPath =
                                                new ValuePropertyString(_targetAudioSubfolderPathId,
                                                title,
                                                title,
                                                string.Empty,
                                                true, true, false, false,
                                                null, 
                                                ItemFolderChanging);
            bag.AddProperty(vpAudioSubfolderPath);
            ItemFolderChanging(vpAudioSubfolderPath, "Value");

            // set the subfolder textbox visibility accordingly to the current subfolder type
            ItemFolderTypeChanging(viTargetAudioSubfolderType, "SelectedItem");

            title = StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.Import.ImageDirectory");
            ValuePropertyString vpImagePath =
                                                new ValuePropertyString(_targetImagePathId,
                                                title,
                                                title,
                                                pictureFolderPath,
                                                true, true, false, false,
                                                "defaultfolderpath",
                                                ItemFolderChanging);
            bag.AddProperty(vpImagePath);
            ItemFolderChanging(vpImagePath, "Value");

            title = StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.Import.ImageSubfolderType");
            ValuePropertyItemList viTargetImageSubfolderType =
                                        new ValuePropertyItemList(_targetImageSubfolderTypeId,
                                        title,
                                        title,
                                        true, true, false,
                                        null,
                                        ItemFolderTypeChanging);
            foreach (Braveren.RenroTia.Api.Import.ImportManagement.SubfolderType subfolderType in Enum.GetValues(typeof(Braveren.RenroTia.Api.Import.ImportManagement.SubfolderType)))
            {
                viTargetImageSubfolderType.AddItem(TypeDescriptor.GetConverter(subfolderType).ConvertToString(subfolderType));
            }
            viTargetImageSubfolderType.SelectedItem = 0;
            bag.AddProperty(viTargetImageSubfolderType);

            title = StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.Import.ImageSubfolder");
            ValuePropertyString vpImageSubfolderPath =
                                                new ValuePropertyString(_targetImageSubfolderPathId,
                                                title,
                                                title,
                                                string.Empty,
                                                true, true, false, false,
                                                null,
                                                ItemFolderChanging);
            bag.AddProperty(vpImageSubfolderPath);
            ItemFolderChanging(vpImageSubfolderPath, "Value");

            // set the subfolder textbox visibility accordingly to the current subfolder type
            ItemFolderTypeChanging(viTargetImageSubfolderType, "SelectedItem");

            title = StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.Import.ProjectDirectory");
            // The project root defaults to the asset folder rather than to a shell media folder.
            ValuePropertyString vpProjectPath =
                                                new ValuePropertyString(_targetProjectPathId,
                                                title,
                                                title,
                                                defaultAssetFolderPath,
                                                true, true, false, false,
                                                "defaultfolderpath",
                                                ItemFolderChanging);
            bag.AddProperty(vpProjectPath); ;
            ItemFolderChanging(vpProjectPath, "Value");

            title = StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.Import.ProjectSubfolderType");
            ValuePropertyItemList viTargetProjectSubfolderType =
                                        new ValuePropertyItemList(_targetProjectSubfolderTypeId,
                                        title,
                                        title,
                                        true, true, false,
                                        null,
                                        ItemFolderTypeChanging);
            foreach (Braveren.RenroTia.Api.Import.ImportManagement.SubfolderType subfolderType in Enum.GetValues(typeof(Braveren.RenroTia.Api.Import.ImportManagement.SubfolderType)))
            {
                viTargetProjectSubfolderType.AddItem(TypeDescriptor.GetConverter(subfolderType).ConvertToString(subfolderType));
            }
            viTargetProjectSubfolderType.SelectedItem = 0;
            bag.AddProperty(viTargetProjectSubfolderType);

            title = StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.Import.ProjectSubfolder");
            ValuePropertyString vpProjectSubfolderPath =
                                                new ValuePropertyString(_targetProjectSubfolderPathId,
                                                title,
                                                title,
                                                string.Empty,
                                                true, true, false, false,
                                                null,
                                                ItemFolderChanging);
            bag.AddProperty(vpProjectSubfolderPath);
            ItemFolderChanging(vpProjectSubfolderPath, "Value");

            // set the subfolder textbox visibility accordingly to the current subfolder type
            ItemFolderTypeChanging(viTargetProjectSubfolderType, "SelectedItem");

            #region snapshot 

            title= StringTranslator.GetString("Desktop.SnapshotBraverenPath");
            // The asset path variable is reused here for the snapshot folder: Documents plus the
            // localized snapshot name, without the drive fallback. The stop-motion default was
            // already computed, so that entry is not affected.
            defaultAssetFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), title);

            title = StringTranslator.GetString("Desktop.SnapshotProject");
            ValuePropertyString vpSnapshotProjectPath =
                                                new ValuePropertyString(_snapshotFolderId,
                                                title,
                                                title,
                                                defaultAssetFolderPath,
                                                true, true, false, false,
                                                "defaultfolderpath",
                                                ItemFolderChanging);
            // The snapshot folder entry is added through Add, like the header and text entries,
            // and then gets its first handler call.
            bag.Add(vpSnapshotProjectPath);
            ItemFolderChanging(vpSnapshotProjectPath, "Value");

            title = StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.Import.SnapshotFormats");
            // The format list shares ItemFolderTypeChanging only to report unsaved changes,
            // because its ID has no subfolder partner.
            ValuePropertyItemList viSnapshotFormat =
                                        new ValuePropertyItemList(_snapshotFormatId,
                                        title,
                                        title,
                                        true, true, false,
                                        null,
                                        ItemFolderTypeChanging);
            // Items here are raw enum names from Enum.GetName, which SnapshotFormat turns back
            // into names by index.
            foreach (Braveren.RenroTia.Api.SnapshotFormats snapshotFormat in Enum.GetValues(typeof(Braveren.RenroTia.Api.SnapshotFormats)))
            {
                viSnapshotFormat.AddItem(Enum.GetName(typeof(Braveren.RenroTia.Api.SnapshotFormats), snapshotFormat));
            }
            viSnapshotFormat.SelectedItem = 0;
            bag.AddProperty(viSnapshotFormat);

            // Without the handler or the feature the list is never added. SceneDetectMethod then
            // reads 0, and ResetSetting finds no entry and does nothing.
            if (_pixie != null && _pixie.IsFeatureEnabled(PixieFeatureenum.sceneDetect_Enable))
            {
                title = StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.Import.SceneDetectionMethod");
                ValuePropertyItemList viSceneDetectMethod =
                            new ValuePropertyItemList(_sceneDetectionMethodId,
                                title,
                                title,
                                true, true, false,
                                null,
                                ItemFolderTypeChanging);
                foreach (Braveren.RenroTia.Api.CyriRel.SceneDetectMethod sceneDetectMethod in Enum.GetValues(typeof(Braveren.RenroTia.Api.CyriRel.SceneDetectMethod)))
                {
                    viSceneDetectMethod.AddItem(TypeDescriptor.GetConverter(sceneDetectMethod)
                        .ConvertToString(sceneDetectMethod));
                }
                // The default is the second value in Enum.GetValues order, not index 0 as in the
                // other lists.
                viSceneDetectMethod.SelectedItem = 1;
                bag.AddProperty(viSceneDetectMethod);
            }
            // The stop-motion group is added only with its feature enabled. Its root defaults to
            // the folder created earlier in this method.
            if (_pixie != null && _pixie.IsFeatureEnabled(PixieFeatureenum.StopMotion_Enable))
            {
                title = StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.Import.StopMotionProjectFolder");
                ValuePropertyString vpStopMotionProjectFolderPath =
                                                    new ValuePropertyString(_stopMotionProjectFolderId,
                                                    title,
                                                    title,
                                                    stopMotionProjectDefaultPath,
                                                    true, true, false, false,
                                                    "defaultfolderpath",
                                                    ItemFolderChanging);
                bag.AddProperty(vpStopMotionProjectFolderPath);
                // Because _isActivated is still false, this call sets the tool tip and flags the
                // panel without checking write access.
                ItemFolderChanging(vpStopMotionProjectFolderPath, "Value");

                title = StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.Import.StopMotionSubFolderType");
                ValuePropertyItemList viTargetProjectSubFolderType =
                                        new ValuePropertyItemList(_stopMotionProjectSubFolderTypeId,
                                        title,
                                        title,
                                        true, true, false,
                                        null,
                                        ItemFolderTypeChanging);
                foreach (Braveren.RenroTia.Api.Import.ImportManagement.SubfolderType subfolderType in Enum.GetValues(typeof(Braveren.RenroTia.Api.Import.ImportManagement.SubfolderType)))
                {
                    viTargetProjectSubFolderType.AddItem(TypeDescriptor.GetConverter(subfolderType).ConvertToString(subfolderType));
                }
                // Index 0 selects the lowest SubfolderType value, so StopMotionProjectFullFolder
                // starts with whichever kind that is.
                viTargetProjectSubFolderType.SelectedItem = 0;
                bag.AddProperty(viTargetProjectSubFolderType);

                title = StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.Import.StopMotionSubFolder");
                ValuePropertyString vpStopMotionProjectSubFolderPath =
                                                    new ValuePropertyString(_stopMotionProjectSubFolderPathId,
                                                    title,
                                                    title,
                                                    string.Empty,
                                                    true, true, false, false,
                                                    null,
                                                    ItemFolderChanging);
                bag.AddProperty(vpStopMotionProjectSubFolderPath);
                // Runs the path handler for the stop-motion subfolder; the type handler call that
                // follows then sets its visibility from the selection.
                ItemFolderChanging(vpStopMotionProjectSubFolderPath, "Value");

                // set the subfolder textbox visibility accordingly to the current subfolder type
                ItemFolderTypeChanging(viTargetProjectSubFolderType, "SelectedItem");
            }
            // Unlike the other lists, this one has no change handler, so changing it neither
            // toggles anything nor reports unsaved changes on its own.
            title = StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.Import.ImportItemAssetType");
            ValuePropertyItemList viItemAssetType = 
                                    new ValuePropertyItemList (_itemAssetType,
                                        title,
                                        title,
                                        false, true, false,
                                        null,
                                        null);
                // Adds one item per ImportItemAssetType value, so that index 0 is the first value
                // in Enum.GetValues order.
                foreach (Braveren.RenroTia.Api.Import.ImportManagement.StopMotionImportMode assetType in Enum.GetValues(typeof(Braveren.RenroTia.Api.Import.ImportManagement.ImportItemAssetType)))
                {
                    viItemAssetType.AddItem(TypeDescriptor.GetConverter(assetType).ConvertToString(assetType));
                }
                viItemAssetType.SelectedItem = 0;
                bag.AddProperty(viItemAssetType);

            #endregion
            // The returned bag holds every entry this model reads. The constructor makes it the
            // live PropertyBag.
            return bag;
        }

        // Loads value to Default
        private void ResetSetting(string nameSetting)
        {
            // Resets by entry kind. A string entry takes its Default, a list entry selects index
            // 0, and any other entry resets itself. An ID not in the bag matches no branch and
            // does nothing. Each reset notifies under the bag ID.
            ValuePropertyBag bag = PropertyBag;
            ValuePropertyBase property = bag.GetProperty(nameSetting);
            ValuePropertyString propertyStr = property as ValuePropertyString;
            if (propertyStr != null) 
            {
                propertyStr.Value = propertyStr.Default;
                OnPropertyChanged(nameSetting);
                return;
            }
            ValuePropertyItemList propertyList = property as ValuePropertyItemList;
            if (propertyList != null)
            {
                    // Index 0 for every list, so the scene-detection list ends up on its first
                    // value, even though it was built with index 1.
                    propertyList.SelectedItem = 0;
                    OnPropertyChanged(nameSetting);
                    return;
            }
            if (property != null)
            {
                property.ResetValueToDefault();
                OnPropertyChanged(nameSetting);
                return;
            }
        }

        /// <summary>
        /// After each ResetSetting, which notifies under the bag ID, this raises the C# property
        /// name as well, so bindings to either name refresh. The stop-motion entries also raise a
        /// second set of names. Snapshot and scene-detection entries are not reset here.
        /// </summary>
        public void ResetTargetSettings()
        {
            ResetSetting(_targetAudioPathId);
            OnPropertyChanged("TargetAudioPath");

            ResetSetting(_targetAudioSubfolderPathId);
            OnPropertyChanged("TargetAudioSubfolderPath");

            ResetSetting(_targetAudioSubfolderTypeId);
            OnPropertyChanged("TargetAudioSubfolderType");

            ResetSetting(_targetImagePathId);
            OnPropertyChanged("TargetImagePath");

            ResetSetting(_targetImageSubfolderPathId);
            OnPropertyChanged("TargetImageSubfolderPath");

            ResetSetting(_targetImageSubfolderTypeId);
            OnPropertyChanged("TargetImageSubfolderType");

            ResetSetting(_targetVideoPathId);
            OnPropertyChanged("TargetVideoPath");

            ResetSetting(_targetVideoSubfolderPathId);
            OnPropertyChanged("TargetVideoSubfolderPath");

            ResetSetting(_targetVideoSubfolderTypeId);
            OnPropertyChanged("TargetVideoSubfolderType");

            ResetSetting(_itemAssetType);
            OnPropertyChanged("ItemAssetType");

            ResetSetting(_targetProjectPathId);
            OnPropertyChanged("TargetProjectPath");

            ResetSetting(_targetProjectSubfolderPathId);
            OnPropertyChanged("TargetProjectSubfolderPath");

            ResetSetting(_targetProjectSubfolderTypeId);
            OnPropertyChanged("TargetProjectSubfolderType");

            ResetSetting(_stopMotionProjectFolderId);
            OnPropertyChanged("StopMotionProjectFolder");
            OnPropertyChanged("StopMotionTargetProjectPath");

            ResetSetting(_stopMotionProjectSubFolderPathId);
            OnPropertyChanged("StopMotionProjectSubFolderPath");
            OnPropertyChanged("StopMotionTargetProjectSubfolderPath");

            ResetSetting(_stopMotionProjectSubFolderTypeId);
            OnPropertyChanged("StopMotionProjectSubFolderType");
            OnPropertyChanged("StopMotionTargetProjectSubfolderType");
        }

        /// <summary>
        /// Applies the bag through the inherited ApplyChanges; Shutdown calls this automatically.
        /// </summary>
        public void SaveChanges()
        {
            ApplyChanges();
        }

        /// <summary>
        /// Copies settings saved by the previous major version into entries the user has left at
        /// their defaults. Values that have already been changed are kept. It returns early when
        /// the application path cannot be resolved.
        /// </summary>
        public void LoadPrevVersionSettings() 
        {
            ISettings settings = Braveren.AppFramework.PublicInterface.Get<ISettings>();

            string filePath;
            // "?{AppDir}" is a symbolic prefix that RestoreSymbolicPath expands against the
            // settings store. The resolved executable supplies the version number.
            if (!JalreVia.RestoreSymbolicPath(settings, "?{AppDir}" + "Elreno Studio.exe", out filePath))
            {
                return;
            }

            FileVersionInfo vi = FileVersionInfo.GetVersionInfo(filePath);
            // The previous major version is the executable's major part minus one, so a 7.x file
            // reads the settings saved under 6.
            int prevMajorVersion = vi.FileMajorPart - 1;

            // Load from previous version
            string settingsPrevVer;
            string outTargetVidFolder, outTargetAudFolder, outTargetPicFolder;
            // A fresh default bag gives the read a fallback tree and a place to merge the old
            // values. Building it again also creates the stop-motion default folder, and the out
            // paths are not used.
            var bagDefault = GetDefaultBag(out outTargetVidFolder, out outTargetAudFolder, out outTargetPicFolder);
            // When there is no stored value for the previous version, the default bag's own XML is
            // expected back, so the merge leaves everything at default.
            settingsPrevVer = settings.ReadSettingString("ControlPanel", "InspectorModel_" + this.Id.ToString(), bagDefault.XMLValueTree, Convert.ToUInt32(prevMajorVersion));
            bagDefault.XMLMerge(settingsPrevVer);

            // Only entries that are still at default in the live bag can change, and only from old
            // entries that were not at default. Entries missing from either bag are skipped.
            foreach (var property in PropertyBag.ValuePropertyList)
            {
                if (property.IsDefault)
                {
                    var propertyPrevVer = bagDefault.GetProperty(property.ID);
                    if ((propertyPrevVer != null) && (!propertyPrevVer.IsDefault))
                    {
                        // Copies the value as text, so list selections and strings both go through
                        // each entry's own text conversion.
                        property.TextToValue(propertyPrevVer.ValueToText());
                    }
                }
            }
        }

        public string Description
        {
            get
            {
                return @"Import Control Panel Model";
            }
        }

        /// <summary>
        /// Saves the bag before the base shutdown runs and returns whatever the base reports.
        /// </summary>
        public override bool Shutdown()
        {
            SaveChanges();
            return base.Shutdown();
        }
    }

}
