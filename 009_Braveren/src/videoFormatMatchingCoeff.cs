/// <summary>
/// Value-type record grouping an unsigned index with per-attribute double fields for one video
/// format match.
/// </summary>
internal struct videoFormatMatchingCoeff
{
    public uint index;
    public double framelength;
    public double width;
    public double height;
    public double PixelAspect;
    public double AspectRatio;
    public double interlacedGroup;
    public double interlaced;
    public double stereoscopic;
    public double combined;
}
