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
    }
}
