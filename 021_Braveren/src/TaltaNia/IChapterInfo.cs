namespace Braveren.TaltaNia
{
    /// <summary>
    /// provides the anchor information for the player interface to play from a chapter position.
    /// </summary>
    public interface IChapterInfo
    {
        /// <summary>
        /// Anchor UID...Contains the UID of the chapter
        /// </summary>
        uint ChapterUID { get; }

        /// <summary>
        /// Indicates the position of the chapter on the Sequence time line.
        /// </summary>
        MTime Position { get; }

        /// <summary>
        /// True if chapter is currently selected
        /// </summary>
        bool IsSelected { get; }

        /// <summary>
        /// A user defined name of the chapter
        /// </summary>
        string ChapterName { get; set; }

        /// <summary>
        /// Gets a description of the chapter content, 
        /// suitable for audiable text to speech conversion for visually impaired viewers
        /// </summary>
        string ChapterDescription { get; }
    }
}
