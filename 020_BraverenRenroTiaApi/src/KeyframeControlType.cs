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
        /// <summary>
        /// The row of a whole layer's motion (its enter, emphasis and exit).
        /// </summary>
        Layer,
    }
}
