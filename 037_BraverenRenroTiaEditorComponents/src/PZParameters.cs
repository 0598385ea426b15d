namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Parameter IDs of the pan-and-zoom formatter: zoom, position and rotation, in the order the
    /// formatter holds them.
    /// </summary>
    public enum PZParameters
    {
        Zoom = 0,
        PositionX = 1,
        PositionY = 2,
        Rotation = 3
    }
}
