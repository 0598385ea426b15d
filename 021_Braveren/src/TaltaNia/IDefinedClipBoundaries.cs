namespace Braveren.TaltaNia
{
    /// <summary>
    /// The property interface for clip boundaries.
    /// The clip IN and OUT defined the total duration of a clip outside of MarkIn and MarkOut.
    /// </summary>
    public interface IDefinedClipBoundaries
    {
        /// <summary>
        /// The point for MarkIn
        /// </summary>
        MTime DefinedClipIn { get; }
        /// <summary>
        /// the point for MarkOut
        /// </summary>
        MTime DefinedClipOut { get; }
  
    }
}
