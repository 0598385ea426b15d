namespace Braveren.RenroTia.Api
{

    /// <summary>
    /// Defines item display style.
    /// </summary>
    public enum ItemDisplayStyle
    {
        /// <summary>
        /// Unset marks that no style has been chosen yet.
        /// </summary>
        Unset = 0,
        Thumbnail,
        Text,
        SquareThumbnail,
        EffectThumbnail,
        Auto,
        Cinema,
        Columns,
        FileList,
        Grid,
        IconView,
        Large,
        List,
        ListView,
        Scenes,
        Small,
        Thumbnail4_3,
        WideThumbnail,

        // Names the library uses for the values above.
        Square = SquareThumbnail,
        EffectsListThumbnail = EffectThumbnail
    }
}
