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
        EffectThumbnail
    }
}
