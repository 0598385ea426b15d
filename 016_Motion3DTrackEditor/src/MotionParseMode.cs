namespace Motion3DTrackEditor
{
    /// <summary>
    /// Which way the motion tracker analyses the clip from the current frame: all the way back,
    /// one frame back, both ways, one frame forward, or all the way forward.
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
