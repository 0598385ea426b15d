namespace Braveren.RenroTia.Api
{
    public enum KeyframeControlType
    {
        /// <summary>
        /// Picks whether a keyframe control shows a number beside the frame.
        /// </summary>
        FrameAndNumber,

        FrameOnly,

        KF_RENDER,
    }
}
