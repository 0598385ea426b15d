namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Explicit values keep stored numbers stable.
    /// </summary>
    public enum TitleEditorType
    {
        Create = 0,
        Looks = 1,
        Motion = 2,
        Motion3D = 3,
        LagacyPresets = 4,
        // The editors of rolling/crawling titles and of overtime titles.
        RollCrawlEditor = 5,
        OvertimeTitleEditor = 6,
        // The editors that draw on the primary video surface instead of OpenGL.
        SafeTitleEditor = 7,
        TextEditor = 8,
        EmptyHWPlayer = 9,
        // The settings panel's keyframe layouts of the legacy title kinds (AttributeEditType's
        // Classic_Roll_Crawl, Drop_Shadow_Roll_Crawl and Drop_Shadow).
        Classic_Roll = 10,
        Drop_Shadow_Roll = 11,
        Drop_Shadow = 12,
        // The title editor model's names: its 3D motion tab and its text editing state.
        ModifyMotion = Motion3D,
        Text = TextEditor,
    }
}
