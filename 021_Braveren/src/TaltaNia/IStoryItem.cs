namespace Braveren.TaltaNia
{
    //! @ingroup PublicInterfaces
    //! Provides a flat, logical view of the Storyline track
    public interface IStoryItem
    {
        /// <summary>
        /// Start and Duration are given in project time.
        /// </summary>
        MTime Start { get; } //!< start time of the story item, in project time
        MTime Duration { get; } //!< duration of the story item, in project time
        uint Id { get; } //! Persistent Id of the story item
        uint ClipIndex { get; } //! Index of the clip item in the storyline track
    }

}
