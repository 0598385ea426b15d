namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// The result of a hit test on a drawing canvas: what was hit, the handle's number and the
    /// graph's position on the canvas.
    /// </summary>
    public struct BraverenDrawHitResultStruct
    {
        public HitResult Result;
        public int HitHandleNumber;
        public int GraphIndex;
    }
}
