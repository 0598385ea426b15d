namespace Braveren.TaltaNia
{
    /// <summary>
    /// How an image source grabs a frame; 0 decodes the exact frame.
    /// </summary>
    public enum GrabOptions
    {
        /// <summary>
        /// Takes the nearest frame that decodes on its own, which is faster than the exact one.
        /// </summary>
        DecodeIndependentFrames = 1,
    }
}
