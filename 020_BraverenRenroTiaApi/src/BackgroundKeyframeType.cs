namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The background property that a background keyframe holds.
    /// </summary>
    public enum BackgroundKeyframeType
    {
        BackgroundKeyframeType_Background,
        BackgroundKeyframeType_BackgroundColor,
        Color,
        Movement,
        Opacity,
    }
}
