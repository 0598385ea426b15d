namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Represents the type of the pan and zoom path
    /// </summary>
    public enum PathToolType
    {
        /// <summary>
        /// The path can be created by dragging the mouse.
        /// </summary>
        Freehand,
        /// <summary>
        /// The path is created by drawing a Cardinal Spline
        /// </summary>
        Curve,
        /// <summary>
        /// No drawing tool: the points of the path are selected and moved.
        /// </summary>
        Selection,
    }
}
