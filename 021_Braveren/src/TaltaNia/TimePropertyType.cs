namespace Braveren.TaltaNia
{
    /// <summary>
    /// Which time of a clip ITrack.GetClipTime gives: its record-in or its record-out time on the track.
    /// </summary>
    public enum TimePropertyType
    {
        In = 0,
        Out = 1
    }
}
