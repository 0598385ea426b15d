namespace Braveren.RenroTia.Api
{
    using System;


    /// <summary>
    /// Defines item display options of a media library view.
    /// </summary>
    [Flags]
    public enum ItemDisplayOptions
    {
        /// <summary>
        /// Flag values; combine them with OR.
        /// </summary>
        None = 0x00,

        /// <summary>
        /// Leaves out items whose media is offline.
        /// </summary>
        HideOffline = 0x01,

        /// <summary>
        /// Show the caption of a media item.
        /// </summary>
        Caption =  0x02,

        /// <summary>
        /// Show the file name of a media item.
        /// </summary>
        Filename = 0x04,
        /// <summary>
        /// 0x80 stands apart from the low display bits.
        /// </summary>
        Plain = 0x80,

        /// <summary>
        /// No hover preview or play of the items.
        /// </summary>
        PreviewDisabled = 0x08,
        /// <summary>
        /// The items show as thumbnails.
        /// </summary>
        ThumbnailView = 0x10,
        /// <summary>
        /// Only these kinds of items are listed: compositions, effects, pictures, titles.
        /// </summary>
        OnlyCompositions = 0x20,
        OnlyEffects = 0x40,
        Pictures = 0x100,
        Titles = 0x200,
        /// <summary>
        /// Thumbnails with their names wrapped below them; the items' metadata; the display name
        /// as the item's tooltip.
        /// </summary>
        ThumbnailNameWrapped = 0x400,
        ShowItemMetaData = 0x800,
        ShowDisplayNameAsTooltip = 0x1000,

        // Spellings the library's callers use.
        HideMissingMedia = HideOffline,
        ShowFileExtensions = Filename,
    }
}
