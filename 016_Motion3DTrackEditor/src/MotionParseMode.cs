namespace Motion3DTrackEditor
{
    /// <summary>
    /// Direction of a motion tracking run from the current frame: the whole way or one frame.
    /// </summary>
    public enum MotionParseMode
    {
        Backward,
        BackwardStep,
        Both,
        ForwardStep,
        Forward,
    }
}
