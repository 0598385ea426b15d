namespace Braveren.TaltaNia
{
    /// <summary>
    /// Access to the source media categories(audio, video, motion, composite).
    /// </summary>
    public interface ICategories : IObjectSnapshot
    {
        /// <summary>
        /// Source categories(audio, video, motion, composite).
        /// Indicate with Flags which categories are available from the object.
        /// </summary>
        SourceCategories Categories { get; }
    }
}
