using System;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// A clip on the multi-camera tracks: its track, its place on the track and its record. Sorts
    /// by track, then by place.
    /// </summary>
    [Serializable]
    public class ClipItem : IComparable<ClipItem>
    {
        public ClipItem(int trackIndex, int clipIndex)
            : this(trackIndex, clipIndex, 0)
        {
        }

        public ClipItem(int trackIndex, int clipIndex, UInt32 recordId)
        {
            TrackIndex = trackIndex;
            ClipIndex = clipIndex;
            RecordID = recordId;
        }

        public int TrackIndex { get; private set; }

        public int ClipIndex { get; private set; }

        public UInt32 RecordID { get; private set; }

        public int CompareTo(ClipItem other)
        {
            if (other == null)
                return 1;
            return TrackIndex != other.TrackIndex ? TrackIndex.CompareTo(other.TrackIndex) : ClipIndex.CompareTo(other.ClipIndex);
        }
    }
}
