namespace Braveren.TaltaNia
{
    public enum SpeedTypes
    {
        /// <summary>
        /// FitToFill derives the speed so that the clip fills its slot.
        /// </summary>
        Constant = 0,
        FitToFill = 1,
        Keyframe = 2
    }
}
