namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The edit that a multi-camera track asks its editor to do.
    /// </summary>
    public enum EditType
    {
        ClipDelete,
        ClipDrag,
        ClipInsert,
        ClipSelect,
    }
}
