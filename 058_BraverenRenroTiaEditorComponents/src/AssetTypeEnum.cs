namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Fixed asset type ids of the asset database, as the record's AssetType holds them. The
    /// numbers follow the asset type registry's built-in list (AssetTypeRegistry: Picture 1,
    /// Audio 2, Video 3, the effect types from 5 on): Video is its id 3, and Clip takes id 4, the
    /// one the registry leaves free between Video and the first effect type, so the range
    /// Video..Clip holds the video types and no picture, audio or effect type.
    /// </summary>
    public enum AssetTypeEnum : uint
    {
        Video = 3,
        Clip = 4
    }
}
