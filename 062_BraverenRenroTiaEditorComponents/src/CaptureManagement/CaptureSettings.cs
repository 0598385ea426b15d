using Braveren.RenroTia.Api.Import.ImportManagement;

namespace Braveren.RenroTia.EditorComponents.Import.CaptureManagement
{
    /// <summary>
    /// What a capture is made with: the profile, where the file goes and what it is named, and
    /// the scene detection and stop rules.
    /// </summary>
    public class CaptureSettings
    {
        public CaptureSettings()
        {
            SceneDetectionSettings = new SceneDetectionSettings();
        }

        public CaptureProfile Profile { get; set; }

        public string FolderPath { get; set; }

        public string Subfolder { get; set; }

        public SubfolderType SubfolderType { get; set; }

        public string CaptureFileName { get; set; }

        public bool StopCapturingOnSiganlEnds { get; set; }

        public SceneDetectionSettings SceneDetectionSettings { get; set; }
    }
}
