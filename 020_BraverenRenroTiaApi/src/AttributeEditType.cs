namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The kind of attributes that an attributes panel edits.
    /// </summary>
    public enum AttributeEditType
    {
        Classic_Roll_Crawl,
        Drop_Shadow,
        Drop_Shadow_Roll_Crawl,
        Gradient_Background,
        LEGACY_PRESET,
        MOTION,
        MOTION3D,
        TITLE,
    }
}
