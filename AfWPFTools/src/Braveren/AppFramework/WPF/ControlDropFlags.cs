namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// The drop flags with which a control takes drops of its own items; the drop handlers
    /// compare them with DropEventArgs.DropFlags.
    /// </summary>
    public static class ControlDropFlags
    {
        public const DropFlags Copy = DropFlags.Copy;
        public const DropFlags Move = DropFlags.Move;
        public const DropFlags Reorder = DropFlags.Reorder;
        public const DropFlags DropHoverTop = DropFlags.DropHoverTop;
        public const DropFlags DropHoverBottom = DropFlags.DropHoverBottom;
    }
}
