using System;
using System.Collections.Generic;
using System.Windows;
using Braveren.AppFramework;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Import settings that have no visible panel; they are persisted through SaveChanges.
    /// </summary>
    public interface IImporterInvisibleControlPanelModel : IPublicInterface
    {
        /// <summary>
        /// Audio volume; IsAudioVolumeSpecified marks whether it applies.
        /// </summary>
        double AudioVolume{ get; set; }

        /// <summary>
        /// Mute state; IsAudioMuteSpecified marks whether it applies.
        /// </summary>
        bool IsAudioMute { get; set; }

        /// <summary>
        /// Whether AudioVolume applies.
        /// </summary>
        bool IsAudioVolumeSpecified { get; set; }

        /// <summary>
        /// Whether IsAudioMute applies.
        /// </summary>
        bool IsAudioMuteSpecified { get; set; }

        /// <summary>
        /// File name for DVD or BD import.
        /// </summary>
        string DvdBdFileName { get; set; }

        /// <summary>
        /// File name for stop-motion capture.
        /// </summary>
        string StopMotionFileName { get; set; }

        /// <summary>
        /// File name for snapshots.
        /// </summary>
        string SnapshotFileName { get; set; }

        /// <summary>
        /// File name for captures.
        /// </summary>
        string CaptureFileName { get; set; }

        /// <summary>
        /// File name for imports.
        /// </summary>
        string ImportFileName { get; set; }

        /// <summary>
        /// The current tag in the importer, used for DefaultImportName
        /// </summary>
        string CurrentTag { get; set; }

        /// <summary>
        /// Import as animation
        /// </summary>
        Import.ImportManagement.ImportAsAnimationMode ImportAsAnimation { get; set; }

        /// <summary>
        /// Frame rate preset when import as animation (from source or force custom)
        /// </summary>
        FrameRatePreset AnimationFrameRate { get; set; }

        /// <summary>
        /// Stop the captureing on signal end or continue capturing when the input source loses its signal
        /// </summary>
        bool StopCapturingOnSiganlEnds { get; set; }

        /// <summary>
        /// Method by which to capture video in a device
        /// </summary>
        CyriRel.CaptureMode CaptureMode { get; set; }

        /// <summary>
        /// Get the capture mode type when the capturing has been done through DG Live
        /// </summary>
        CyriRel.CaptureMode DefaultCaptureMode { get; }

        /// <summary>
        /// Ignore dulicated or not
        /// </summary>
        Import.ImportManagement.IgnoreDuplicationMode IgnoreDuplication { get; set; }

        /// <summary>
        ///  Get or set import item action
        /// </summary>
        Import.DeviceManagement.ItemActions ItemAction { get; set; }

        /// <summary>
        /// Indicate which original files should be deleted
        /// </summary>
        Import.ImportManagement.DeleteOriginalType DeleteOriginal { get; set; }

        /// <summary>
        /// Get or set last device type
        /// </summary>
        Import.DeviceManagement.DeviceType LastDeviceType { get; set; }

        /// <summary>
        /// Last Selected Media Types list
        /// </summary>
        List<string> SelectedMediaTypesList { get; set; }

        /// <summary>
        /// Rect of the import window last time
        /// </summary>
        Rect ImportWindowLastRect { get; set; }

        /// <summary>
        ///  Get or set whether this control panel got run the first time
        /// </summary>
        bool FirstTimeRunning { get; set; }

        /// <summary>
        /// Get or set whether display notification about this is the first time to delete original item next time
        /// </summary>
        bool DeleteOriginalItemShowNextTimeFlag { get; set; }

        /// <summary>
        /// Get or set SceneDetectionInterval
        /// </summary>
        int SceneDetectionInterval { get; set; }

        /// <summary>
        /// Get default SceneDetectionInterval from par file
        /// </summary>
        int DefaultSceneDetectionInterval { get; }

        /// <summary>
        /// Get and set Capture format
        /// </summary>
        int CaptureFormatIndex { get; set; }

        /// <summary>
        /// Get or set the last used collection
        /// </summary>
        string CurrentCollection { get; set; }

        /// <summary>
        /// Gets or sets how imported filenames is determined
        /// </summary>
        Import.ImportManagement.FilenameType FilenameType { get; set; }

        /// <summary>
        /// Gets or sets how filenames should be prefixed (if at all) when importing
        /// </summary>
        Import.ImportManagement.FilePrefixType FilePrefixType { get; set; }

        /// <summary>
        /// Reset filename settings
        /// </summary>
        void ResetFilenameSettings();

        /// <summary>
        /// Persists the settings.
        /// </summary>
        void SaveChanges();

        /// <summary>
        /// Stores the video settings strings; DeserializeVideoSettings reads them back.
        /// </summary>
        void SerializeVideoSettings(List<String> serializeVideoSettings);
        /// <summary>
        /// Reads the stored video settings.
        /// </summary>
        List<String> DeserializeVideoSettings();

        /// <summary>
        /// Stores the audio settings strings.
        /// </summary>
        void SerializeAudioSettings(List<String> serializeAudioSettings);
        /// <summary>
        /// Reads the stored audio settings.
        /// </summary>
        List<String> DeserializeAudioSettings();
        
        /// <summary>
        /// Last device ID for each device type.
        /// </summary>
        String GetLastDeviceID(Import.DeviceManagement.DeviceType deviceType);

        /// <summary>
        /// Records the last device ID for a device type.
        /// </summary>
        void SetLastDeviceID(Import.DeviceManagement.DeviceType deviceType, String deviceID);

        /// <summary>
        /// Last device ID for each import mode.
        /// </summary>
        String GetLastDeviceID(Import.ImportMode importMode);

        /// <summary>
        /// Records the last device ID for an import mode.
        /// </summary>
        void SetLastDeviceID(Import.ImportMode importMode, String deviceID);
    }
}
