/*
 * A content analyzer that finds scene times by content, date and time or interval, within a
 * minimum interval, and exposes the list and its file.
 */
namespace Braveren.TaltaNia
{
    using System.Collections.Generic;

    public interface IVideoSceneDetector : IContentAnalyzer, IContentAnalyzerDescriptor
    {
        SceneDetectionType SceneType { get; set; }

        MTime TimeInterval { get; set; }

        MTime MinimumTimeInterval { get; set; }

        IList<MTime> SceneList { get; }

        string SceneListFilePath { get; }

        bool Redetect { get; }

        bool CanDetect { get; }
    }
}
