namespace Braveren.TaltaNia
{
    /// <summary>
    /// What an image source is asked for: the time, size and, within a sequence, the track and
    /// clip to take the image from.
    /// </summary>
    public class ImageParameters
    {
        public MTime Position { get; set; }
        public uint Width { get; set; }
        public uint Height { get; set; }
        public uint TrackIndex { get; set; }
        public uint ClipIndex { get; set; }
        public uint ThumbnailIndex { get; set; }
        public bool SquarePixels { get; set; }
        public bool DontKeepAspect { get; set; }
        public bool RemoveBackground { get; set; }
        public bool IgnoreTrackEffect { get; set; }
        public bool NoTopFilter { get; set; }
        public GrabOptions GrabOptions { get; set; }

        private MTime _markIn = MTime.Unassigned;
        private MTime _markOut = MTime.Unassigned;

        /// <summary>
        /// The marked range of the source the image is taken from; Unassigned when none is set.
        /// </summary>
        public MTime MarkIn { get { return _markIn; } set { _markIn = value; } }
        public MTime MarkOut { get { return _markOut; } set { _markOut = value; } }
    }
}
