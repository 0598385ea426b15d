using System;
using Braveren.AppFramework;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Import target settings; each media type has a path, a subfolder and a subfolder type.
    /// Persisted through SaveChanges.
    /// </summary>
    public interface IImporterControlPanelModel : IPublicInterface
    {
        /// <summary>
        /// String property that represents the path to the video target project
        /// </summary>
        string TargetVideoPath { get; set; }
        /// <summary>
        /// Subfolder below the video target path.
        /// </summary>
        string TargetVideoSubfolderPath { get; set; }

        /// <summary>
        /// String property that represents the path to the audio target project
        /// </summary>
        string TargetAudioPath { get; set; }
        /// <summary>
        /// Subfolder below the audio target path.
        /// </summary>
        string TargetAudioSubfolderPath { get; set; }
        

        /// <summary>
        /// String property that represents the path to the image target project
        /// </summary>
        string TargetImagePath { get; set; }
        /// <summary>
        /// Subfolder below the image target path.
        /// </summary>
        string TargetImageSubfolderPath { get; set; }


        /// <summary>
        /// String property that represents the path to the project target project
        /// </summary>
        string TargetProjectPath { get; set; }
        /// <summary>
        /// Subfolder below the project target path.
        /// </summary>
        string TargetProjectSubfolderPath { get; set; }

        /// <summary>
        /// Subfolder rules, one for each media type.
        /// </summary>
        Import.ImportManagement.SubfolderType TargetVideoSubfolderType { get; set; }
        Import.ImportManagement.SubfolderType TargetImageSubfolderType { get; set; }
        Import.ImportManagement.SubfolderType TargetAudioSubfolderType { get; set; }
        Import.ImportManagement.SubfolderType TargetProjectSubfolderType { get; set; }


        /// <summary>
        /// Gets or sets the scene detection method
        /// </summary>
        CyriRel.SceneDetectMethod SceneDetectMethod { get; set; }

        /// <summary>
        /// Base folder for stop-motion projects.
        /// </summary>
        string StopMotionProjectFolder { get; set; }

        /// <summary>
        /// Original Dataweave project path (If there is a subpath.)
        /// </summary>
        string StopMotionProjectFullFolder { get; }

        /// <summary>
        /// Stop-motion subfolder rule and path.
        /// </summary>
        Import.ImportManagement.SubfolderType StopMotionProjectSubFolderType { get; set; }
        string StopMotionProjectSubFolderPath { get; set; }

        /// <summary>
        /// Type of the imported item asset.
        /// </summary>
        Import.ImportManagement.ImportItemAssetType ItemAssetType { get; set; }

        /// <summary>
        /// Defaults and target for snapshots.
        /// </summary>
        string SnapshotFileDefaultName { get; }
        string SnapshotPath { get; set; }
        string SnapshotFormat { get; }
        string Snapshot3DFormat { get; }
      
        /// <summary>
        /// Resets target settings to their defaults.
        /// </summary>
        void ResetTargetSettings();

        /// <summary>
        /// Persists the changes.
        /// </summary>
        void SaveChanges();
    }
}
