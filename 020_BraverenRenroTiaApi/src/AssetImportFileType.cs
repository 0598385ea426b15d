namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Flags for the kinds of files that an import accepts.
    /// </summary>
    /// <remarks>
    /// The values follow their callers. Unknown is 0: an import item's field starts at it and is
    /// worked out while it is still Unknown. A name of another spelling shares its kind's value.
    /// Video, Audio, Photo and Project are the cases of the import item's switches, so they differ.
    /// The import task keeps the smallest kind of its items and tests Movie, Audio, Picture and
    /// Others in that order, so the kinds rise in that order too. The import item takes the first
    /// kind, by value, whose extensions hold a file's, so Audio comes before AudioObject, whose
    /// extensions are audio ones as well.
    /// </remarks>
    [System.Flags]
    public enum AssetImportFileType
    {
        Unknown = 0,
        Video = 0x1,
        /// <summary>
        /// The import task's name for Video: the folder it asks for is the video folder.
        /// </summary>
        Movie = Video,
        Audio = 0x2,
        /// <summary>
        /// The bit the media import tests for the audio extensions: Audio's.
        /// </summary>
        AudioMixdown = Audio,
        Photo = 0x4,
        /// <summary>
        /// The import task's name for Photo: the folder it asks for is the picture folder.
        /// </summary>
        Picture = Photo,
        Project = 0x8,
        /// <summary>
        /// The import task's last kind: whatever is not a movie, audio or a picture, which the
        /// import's folders leave to the project folder.
        /// </summary>
        Others = Project,
        /// <summary>
        /// Audio held in a video format's container (the media import's audio-only extensions).
        /// </summary>
        AudioObject = 0x10,
    }
}
