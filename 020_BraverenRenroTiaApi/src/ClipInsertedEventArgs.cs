using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Tells that a clip was inserted into the timeline; a handler sets Handled to stop further handling.
    /// </summary>
    public class ClipInsertedEventArgs : System.EventArgs
    {
        public ClipInsertedEventArgs(bool isSimulating, bool isInsertionStart, bool isTitle, ID position, uint trackIndex, uint clipIndex)
        {
            IsSimulating = isSimulating;
            IsInsertionStart = isInsertionStart;
            IsTitle = isTitle;
            Position = position;
            TrackIndex = trackIndex;
            ClipIndex = clipIndex;
        }

        public bool IsSimulating { get; private set; }

        /// <summary>
        /// True for the first clip of an insertion.
        /// </summary>
        public bool IsInsertionStart { get; private set; }

        public bool IsTitle { get; private set; }

        public ID Position { get; private set; }

        public uint TrackIndex { get; private set; }

        public uint ClipIndex { get; private set; }

        public bool Handled { get; set; }
    }
}
