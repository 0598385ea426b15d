namespace Braveren.TaltaNia
{
    /// <summary>
    /// A clip placed over a base clip, with marks relative to that base clip.
    /// </summary>
    public interface IClip : IObjectSnapshot
    {
        IBaseClip BaseClip { get; }
        /// <summary>
        /// The offset from the BaseClip's ClipIn of where the mark-in is defined
        /// </summary>
        MTime MarkIn { get; }
        /// <summary>
        /// Length of the marked range; MarkOut should equal MarkIn plus MarkDuration.
        /// </summary>
        MTime MarkDuration { get; }
        MTime MarkOut { get; }
    }
}
