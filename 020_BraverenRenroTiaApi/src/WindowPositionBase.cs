namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Corner the window position is measured from; None means no anchor.
    /// </summary>
    public enum WindowPositionBase
    {
        LeftTop,
        LeftBottom,
        RightTop,
        RightBottom,
        None,
        Right,
        TopCenter,

        // Names the desktop and import windows use for the values above.
        TopLeft = LeftTop,
        TopRight = RightTop,
        BottomLeft = LeftBottom,
        BottomRight = RightBottom
    }
}
