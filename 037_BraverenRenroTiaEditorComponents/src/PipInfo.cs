using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// A selected clip of the timeline as the picture-in-picture editing sees it: where the clip
    /// lies, the scrubber's time inside the clip, and how it is edited.
    /// </summary>
    public class PipInfo
    {
        public PipInfo(uint trackIndex, uint clipIndex, double position, PipEditMode mode)
        {
            TrackIndex = trackIndex;
            ClipIndex = clipIndex;
            Position = position;
            Mode = mode;
        }

        /// <summary>
        /// A copy of another clip's info, kept apart from it.
        /// </summary>
        public PipInfo(PipInfo other)
            : this(other.TrackIndex, other.ClipIndex, other.Position, other.Mode)
        {
            IsInSplitScreenProject = other.IsInSplitScreenProject;
        }

        public uint TrackIndex { get; private set; }

        public uint ClipIndex { get; private set; }

        /// <summary>The scrubber's time inside the clip.</summary>
        public double Position { get; private set; }

        public PipEditMode Mode { get; private set; }

        public bool IsInSplitScreenProject { get; set; }
    }
}
