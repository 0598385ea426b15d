namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The draggable range bar of a keyframe group in the motion attributes keyframe view.
    /// </summary>
    public interface IMotionAttributesKeyframeGroupRange
    {
    }
}
