namespace Braveren.TaltaNia
{
    /// <summary>
    /// The track's calls in the other forms the editors use.
    /// </summary>
    public static class TrackExtensions
    {
        /// <summary>
        /// GetClipTime with the time kind as an unsigned number, as (uint)TimePropertyType.In / .Out.
        /// </summary>
        public static double GetClipTime(this ITrack track, uint index, uint type)
        {
            return track.GetClipTime(index, (int)type);
        }
    }
}
