namespace Braveren.TaltaNia
{
    /// <summary>
    /// List of effects with per-item active state and a clipboard form.
    /// </summary>
    public interface IEffectCollection : IObjectList<IEffect>
    {
        /// <summary>
        /// The post prerender state of Object.
        /// </summary>
        bool IsActive();
        
        /// <summary>
        /// The post prerender state of Object.
        /// </summary>
        bool IsActive(int index);

        /// <summary>
        /// Clipboard form of the whole collection, used for copy and paste.
        /// </summary>
        IClipboardObject Clipboard { get; }
    }
}
