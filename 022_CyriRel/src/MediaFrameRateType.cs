namespace CyriRel
{
    /// <summary>
    /// Frame rates with the values the driver reports in the Framerate parameter.
    /// </summary>
    public enum MediaFrameRateType
    {
        FPS_2398 = 0,
        FPS_24 = 1,
        FPS_25 = 2,
        FPS_2997 = 3,
        FPS_30 = 4,
        FPS_50 = 5,
        FPS_5994 = 6,
        FPS_60 = 7
    }
}
