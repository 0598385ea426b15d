namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// How much the asset inspector shows of an asset.
    /// </summary>
    public enum AssetInspectorLevelOfDetail
    {
        Compact,
        FullResolution,
        Minimal,
        NoResolution,
        Static,
        ToplineItems,
        WideFormat,
    }
}
