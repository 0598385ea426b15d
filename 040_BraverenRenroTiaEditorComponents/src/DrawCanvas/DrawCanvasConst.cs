using System.Windows;

namespace Braveren.RenroTia.EditorComponents.Util.DrawCanvas
{
    /// <summary>
    /// shape tool types
    /// </summary>
    public enum ShapeToolType
    {
        /// <summary>
        /// none type
        /// </summary>
        None = 0,
        /// <summary>
        /// pointer type
        /// </summary>
        Pointer = 1,
        /// <summary>
        /// polygon type
        /// </summary>
        Polygon = 2,
        /// <summary>
        /// line type
        /// </summary>
        Line = 3,
        /// <summary>
        /// curve type
        /// </summary>
        Curve = 4,
        /// <summary>
        /// rectangle type
        /// </summary>
        Rectangle = 5,
        /// <summary>
        /// ellipse type
        /// </summary>
        Ellipse = 6,
        /// <summary>
        /// hexagon type
        /// </summary>
        Hexagon = 7,
        /// <summary>
        /// triangle type
        /// </summary>
        Triangle = 8,
        /// <summary>
        ///  pentacle type
        /// </summary>
        Pentacle = 9,
        /// <summary>
        /// arrow type
        /// </summary>
        Arrow = 10,
        /// <summary>
        /// heart type
        /// </summary>
        Heart = 11,
        /// <summary>
        /// moon type
        /// </summary>
        Moon = 12,
        /// <summary>
        /// pentagon type
        /// </summary>
        Pentagon = 13,
        /// <summary>
        /// star type
        /// </summary>
        Star = 14,
        /// <summary>
        /// hexagram type
        /// </summary>
        Hexagram = 15,
        /// <summary>
        /// multiline type
        /// </summary>
        MultiLine = 16,
        /// <summary>
        /// max type
        /// </summary>
        Max = 17
    }

    /// <summary>
    /// The members count up from zero in declaration order, so inserting an entry shifts every
    /// value after it and changes any stored or cast integer that refers to them.
    /// </summary>
    internal enum ContextMenuCommand
    {
        /// <summary>
        /// SelectAll is pinned to zero; the rest follow by one each, so SerProperties ends up as 8.
        /// </summary>
        SelectAll = 0,
        UnselectAll,
        Delete,
        DeleteAll,
        MoveToFront,
        MoveToBack,
        Undo,
        Redo,
        /// <summary>
        /// SerProperties is the name as declared; renaming it changes the member name used wherever
        /// it is referenced.
        /// </summary>
        SerProperties
    }

    /// <summary>
    /// selection move
    /// </summary>
    public enum SelectionMode
    {
        /// <summary>
        /// none
        /// </summary>
        None = 0,
        /// <summary>
        /// Move
        /// </summary>
        Move = 1,
        /// <summary>
        /// size
        /// </summary>
        Size = 2
    }
}
