namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Where a key moves the selection to.
    /// </summary>
    public enum SelectionAdornerNavigationPoint
    {
        Left,
        Right,
        Up,
        Down,
        PageUp,
        PageDown,
        Home,
        End,
        Begin,
        NextItem,
        PreviousItem,
        VisualBefore,
        VisualAfter
    }
}
