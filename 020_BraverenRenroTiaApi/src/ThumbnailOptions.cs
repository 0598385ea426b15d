namespace Braveren.RenroTia.Api
{
    using System;


    /// <summary>
    /// Defines the thumbnail appearance of a media library.
    /// </summary>
    [Flags]
    public enum ThumbnailOptions
    {
        /// <summary>
        /// Defines whether to display the rating symbol on a thumbnail.
        /// </summary>
        Rating =       0x01,

        /// <summary>
        /// Defines whether to display the tag symbol on a thumbnail.
        /// </summary>
        Tags =         0x02,

        /// <summary>
        /// Defines whether to display the collections symbol on a thumbnail.
        /// </summary>
        Collections =  0x04,

        /// <summary>
        /// Defines whether to display the info icon on a thumbnail.
        /// </summary>
        Infoicon =  0x08,

        /// <summary>
        /// Defines whether to display all settings on a thumbnail.
        /// </summary>
        Corrections =  0x10,

        /// <summary>
        /// Defines whether to display the 3d symbol on a thumbnail.
        /// </summary>
        Stereoscopic = 0x20,

        /// <summary>
        /// Defines whether to display the shortcut symbol
        /// </summary>
        Shortcut = 0x40,

        /// <summary>
        /// Defines whether to display the checkmark overlay
        /// </summary>
        Checkmark =    0x80,

        /// <summary>
        /// All is 0xFF, the eight thumbnail symbols together.
        /// </summary>
        All = Rating | Tags | Collections | Infoicon | Corrections | Stereoscopic | Shortcut | Checkmark,

        // What else a thumbnail may show.
        AudioBackground = 0x100,
        AudioTime = 0x200,
        AudioWaveforms = 0x400,
        MarkIn = 0x800,
        RWTime = 0x1000,
        Scrubber = 0x2000,
        StopMotion = 0x4000,
        UsedMediaIndicator = 0x8000,
        VideoTime = 0x10000,

        // Names the library uses for the values above.
        Ratings = Rating,
        TagIndicator = Tags,
        Collectionindicator = Collections,
        CorrectionsIndicator = Corrections,
        StereoscopicIndicator = Stereoscopic,
        ShortcutIndicator = Shortcut
    }
}
