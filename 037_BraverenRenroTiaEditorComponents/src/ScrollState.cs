namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Which scroll bars of a timeline view show: on, off or hidden for the horizontal and the
    /// vertical one. ViewChangeStateToScrollStateConverter maps the view-change states to it.
    /// </summary>
    public enum ScrollState
    {
        Unknown,
        HorizontalOnVerticalOn,
        HorizontalOnVerticalOff,
        HorizontalOffVerticalOn,
        HorizontalOffVerticalOff,
        HorizontalHidden,
        AllHidden,
    }
}
