namespace Braveren.TaltaNia
{
    /// <summary>
    /// Exposes colour effects of an object together with a clipboard form of them.
    /// </summary>
    public interface IColors : IObjectSnapshot
    {
        /// <summary>
        /// Get the collection of color
        /// </summary>
        IEffectCollection Colors { get; }

        /// <summary>
        /// Get the color clipboard
        /// </summary>
        IClipboardObject GetColorsClipboard(double duration);

        /// <summary>
        /// Returns if has any item in colors
        /// </summary>
        bool HasColor { get; }
    }
}
