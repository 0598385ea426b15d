namespace Api
{
    /// <summary>
    /// Which attribute panel a change comes from or is meant for.
    /// </summary>
    public enum TitleAttributeType
    {
        Layernum,
        Bevel,
        Light,
        Camera,
    }
}
