namespace Braveren.RenroTia.Api
{
    using System;


    /// <summary>
    /// Defines options to refine a search function in a media library.
    /// </summary>
    [Flags]
    public enum SearchQualifierFlags
    {
        /// <summary>
        /// None asks for no qualifier.
        /// </summary>
        None = 0x0000,

        /// <summary>
        /// Search for the query string in media file names.
        /// </summary>
        FileName = 0x0001,

        /// <summary>
        /// Search for the query string in media folder names.
        /// </summary>
        FolderName = 0x0002,

        /// <summary>
        /// Search for the query string in media tags.
        /// </summary>
        Tag = 0x0004,

        /// <summary>
        /// Search for the query string in collection names.
        /// </summary>
        Collection = 0x0008,

        /// <summary>
        /// Query the minimum media rating value.
        /// </summary>
        Rating = 0x0010,

        /// <summary>
        /// Query the effect category name.
        /// </summary>
        EffectGroup = 0x0020,

        /// <summary>
        /// Query the file extension.
        /// </summary>
        FileExtension = 0x0040,

        /// <summary>
        /// The match must be exact
        /// </summary>
        Exact = 0x0080,

        /// <summary>
        /// The match must start with the query term.
        /// </summary>
        StartsWith = 0x0100,

        /// <summary>
        /// Query only system collections.
        /// </summary>
        SysCollection = 0x0200,

        /// <summary>
        /// Query only Project Bin assets.
        /// </summary>
        ProjectBin = 0x0400,

        /// <summary>
        /// Query only hidden elements.
        /// </summary>
        Hidden = 0x8000,

        /// <summary>
        /// Query for videocodec Tag.
        /// </summary>
        VideoCodec = 0x0800,

        /// <summary>
        /// Query only for album name string in songs.
        /// </summary>
        Album = 4096,

        /// <summary>
        /// Query only for artist name string in songs.
        /// </summary>
        Artist = 8192,

        /// <summary>
        /// Query only for genre name string songs.
        /// </summary>
        Genre = 16384,

        /// <summary>
        /// Query only for date taken/acquired of pictures. (exif)
        /// </summary>
        DateTaken = 65536,

        /// <summary>
        /// Query only for file group in pictures.
        /// </summary>
        FileGroup = 131072,

        /// <summary>
        /// Query only for picture dimensions.
        /// </summary>
        Dimensions = 262144,

        /// <summary>
        /// Query only for video frames.
        /// </summary>
        FramesPerSecond = 524288,

        // Spellings the library's search tokens use.
        Folder = FolderName,
        TagName = Tag,
        CollectionName = Collection,
        ProjectBinName = ProjectBin,
        SysCollectionName = SysCollection,
        FileExt = FileExtension,
        MatchExact = Exact,
        MatchStarts = StartsWith,
        Qualifier = Hidden,
    }
}
