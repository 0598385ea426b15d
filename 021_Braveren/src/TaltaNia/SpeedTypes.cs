namespace Braveren.TaltaNia
{
    public enum SpeedTypes
    {
        /// <summary>
        /// FitToFill derives the speed so that the clip fills its slot.
        /// </summary>
        Constant = 0,
        FitToFill = 1,
        Keyframe = 2,
        // The speed follows a duration set on the clip (the engine's own type beside fit and
        // speed), as a rolling edit sets it.
        SpeedDuration = 3,
        Duration_Speed = SpeedDuration
    }
}
