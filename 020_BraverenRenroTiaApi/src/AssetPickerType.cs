namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// What the asset picker of the title editor is opened for.
    /// </summary>
    public enum AssetPickerType
    {
        None,
        BackgroundItem,
        DefaultItem,
        KeyframeAsset,
        LookItem,
        Media,
        PickerTypeBackgroundMedia,
    }
}
