namespace Braveren.TaltaNia
{
    /// <summary>
    /// The effectCopyType use in Function::CopyEffect().
    /// </summary>
    public enum EffectCopyType
    {
        /// <summary>
        /// CopyNone is the default value, 0.
        /// </summary>
        CopyNone,
        CopyAll,
        CopyProperty,
        CopyEffect
    }

}
