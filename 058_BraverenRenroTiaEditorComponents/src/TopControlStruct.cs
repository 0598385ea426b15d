namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// The controls above the library's items; each value is the position of its bit in
    /// MediaEditor_TopControlType (Group1 to Group5).
    /// </summary>
    internal enum TopControlStruct
    {
        changview = 0,
        filter = 1,
        scale = 2,
        tagging = 3,
        rating = 4
    }
}
