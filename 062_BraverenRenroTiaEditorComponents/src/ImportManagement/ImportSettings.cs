/*
 * Holds the import choices as plain read-write properties with no validation, and ImportItem reads
 * them while it processes an item. The per-media folder, subfolder and subfolder type feed
 * GetDirectory. The file name, filename type and prefix type feed GenerateFilePath. The item
 * action, delete-original choice, date correction and ignore-duplication mode steer PerformImport.
 * Enum fields start at their zero value and strings at null, so a folder that is never set makes
 * GetDirectory return null and the item is skipped.
 */
namespace Braveren.RenroTia.EditorComponents.Import.ImportManagement
{
    using System;
    using Braveren.RenroTia.Api.Import.DeviceManagement;
    using Braveren.RenroTia.Api.Import.ImportManagement;
    using Braveren.RenroTia.Api;

    /// <summary>
    /// Holds all of the application-level settings that can be modified by the user in the UI.
    /// </summary>
    public class ImportSettings
    {
        #region Public Types
        public enum SwitchType
        {
            Default,
            Collection,
            ProjectBin
        }
        #endregion  // Public Types

        #region Private Member Variables

        private SwitchType _switchType;
        /// <summary>
        /// Starts true, unlike the other flags, which start false or at their zero value.
        /// </summary>
        private bool _ignoreDuplicationVerification = true;

        /// <summary>
        /// Each media type has a folder, a subfolder and a subfolder type. An empty folder leaves
        /// that type without a destination, and the subfolder is used only with
        /// SubfolderType.Custom.
        /// </summary>
        private String _videoFolder;
        private String _videoSubfolder;
        private SubfolderType _videoSubfolderType;
        private String _audioFolder;
        private String _audioSubfolder;
        private SubfolderType _audioSubfolderType;
        private String _pictureFolder;
        private String _pictureSubfolder;
        private SubfolderType _pictureSubfolderType;
        private String _projectFolder;
        private String _projectSubfolder;
        private SubfolderType _projectSubfolderType;
        /// <summary>
        /// Used only when FilenameType is not Original. With FilePrefixType None its extension is
        /// dropped, and with Shotdate or TimeOfDay a time suffix is appended, as in
        /// "Trip_14-05-09".
        /// </summary>
        private String _fileName;
        private FilenameType _filenameType;
        private FilePrefixType _filePrefixType;
        /// <summary>
        /// Null means no date correction is applied.
        /// </summary>
        private DateCorrectionSettings _dateCorrectionSettings;
        /// <summary>
        /// COPY copies to the destination, and Import registers the source in place. Disc devices
        /// always copy.
        /// </summary>
        private ItemActions _itemAction;
        /// <summary>
        /// With YES, the source is deleted only after a copy that left a destination file.
        /// </summary>
        private DeleteOriginalType _deleteOriginalType;
        private String _currentTag;
        private String _currentCollection;
        /// <summary>
        /// Added under the media folder only when that media's subfolder type is Default.
        /// </summary>
        private String _importSubfolder;
        /// <summary>
        /// Added as the last folder level when AddProjectName is true, and it must not be null
        /// then.
        /// </summary>
        private String _stopMotionProjectName;

        /// <summary>
        /// With YES, each registered item is recorded through AddIgnoreDuplicateItem after
        /// ImportFile.
        /// </summary>
        private IgnoreDuplicationMode _ignoreDuplication;
        #endregion  // Private Member Variables

        #region Public Properties
        /// <summary>
        /// Controls the association of imported files with tags and/or collections specified by the user.
        /// </summary>
        public SwitchType switchType
        {
            get { return _switchType; }
            set { _switchType = value; }
        }
        public string SwitchTagName { get; set; }

        /// <summary>
        /// Controls whether or not we use the ItemDuplicationChecker
        /// </summary>
        public bool IgnoreDuplicationVerification
        {
            get { return _ignoreDuplicationVerification; }
            set { _ignoreDuplicationVerification = value; }
        }

        /// <summary>
        /// Get/Set the Date correction settings
        /// </summary>
        public DateCorrectionSettings DateCorrectionSettings
        {
            get { return _dateCorrectionSettings; }
            set { _dateCorrectionSettings = value; }
        }

        /// <summary>
        /// Xsheet project name.
        /// </summary>
        public String StopMotionProjectName
        {
            get { return _stopMotionProjectName; }
            set { _stopMotionProjectName = value; }
        }

        public String Filename
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        public String ImportSubfolder
        {
            get { return _importSubfolder; }
            set { _importSubfolder = value; }
        }

        public FilenameType FilenameType
        {
            get { return _filenameType; }
            set { _filenameType = value; }
        }

        public FilePrefixType FilePrefixType
        {
            get { return _filePrefixType; }
            set { _filePrefixType = value; }
        }

        public String VideoFolder
        {
            get { return _videoFolder; }
            set { _videoFolder = value; }
        }

        public String VideoSubfolder
        {
            get { return _videoSubfolder; }
            set { _videoSubfolder = value; }
        }

        public SubfolderType VideoSubfolderType
        {
            get { return _videoSubfolderType; }
            set { _videoSubfolderType = value; }
        }
        
        public String AudioFolder
        {
            get { return _audioFolder; }
            set { _audioFolder = value; }
        }

        public String AudioSubfolder
        {
            get { return _audioSubfolder; }
            set { _audioSubfolder = value; }
        }

        public SubfolderType AudioSubfolderType
        {
            get { return _audioSubfolderType; }
            set { _audioSubfolderType = value; }
        }

        public String PictureFolder
        {
            get { return _pictureFolder; }
            set { _pictureFolder = value; }
        }

        public String PictureSubfolder
        {
            get { return _pictureSubfolder; }
            set { _pictureSubfolder = value; }
        }

        public SubfolderType PictureSubfolderType
        {
            get { return _pictureSubfolderType; }
            set { _pictureSubfolderType = value; }
        }
        
        public String ProjectFolder
        {
            get { return _projectFolder; }
            set { _projectFolder = value; }
        }

        public String ProjectSubfolder
        {
            get { return _projectSubfolder; }
            set { _projectSubfolder = value; }
        }

        public SubfolderType ProjectSubfolderType
        {
            get { return _projectSubfolderType; }
            set { _projectSubfolderType = value; }
        }

        public DeleteOriginalType DeleteOriginal
        {
            get { return _deleteOriginalType; }
            set { _deleteOriginalType = value; }
        }

        public ItemActions ItemAction
        {
            get { return _itemAction; }
            set { _itemAction = value; }
        }

        public String CurrentCollection
        {
            get { return _currentCollection; }
            set { _currentCollection = value; }
        }

        public String CurrentTag
        {
            get { return _currentTag; }
            set { _currentTag = value; }
        }

        public IgnoreDuplicationMode IgnoreDuplication
        {
            get { return _ignoreDuplication; }
            set { _ignoreDuplication = value; }
        }

        public Boolean ImportAsAnimation { get; set; }
        public FrameRatePreset AnimationFrameRate { get; set; }

        public bool AddProjectName { get; set; }

        #endregion  // Public Properties
    }
}
