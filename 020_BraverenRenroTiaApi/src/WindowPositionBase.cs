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
        None
    }
}
