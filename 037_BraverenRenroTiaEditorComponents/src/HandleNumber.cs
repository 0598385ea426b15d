namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The four corner handles of a shape by the side they pull, clockwise from the top left
    /// (the numbers of GraphHandleNumber.Graph_TopLeft to Graph_BottomLeft). Dragging one of them
    /// keeps a locked aspect ratio.
    /// </summary>
    internal enum HandleNumber
    {
        East = GraphHandleNumber.Graph_TopLeft,
        South = GraphHandleNumber.Graph_TopRight,
        West = GraphHandleNumber.Graph_BottomRight,
        North = GraphHandleNumber.Graph_BottomLeft,
    }
}
