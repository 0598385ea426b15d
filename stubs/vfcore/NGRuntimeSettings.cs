// Stand-in for the native engine's runtime settings block.
public class NGRuntimeSettings
{
	/// <summary>
	/// Fields start at zero or false, except AudioMonitorVolume, which starts at 1.
	/// </summary>
	public int StillFieldDisplay;
	public int DisplayQuality;
	public int ProcessingQuality;
	public bool BGRender;
	public int BGRenderWhilePlay;
	public int RenderYellow;
	public uint HWOutput;
	public int HWOutStandard;
	public int DefaultViewingMode;
	public bool StereoHardwareAlwaysOn;
	public bool ThirdPartyCodec;
	public int HardwareAcceleration;
	public bool FloatingPreviewThumbnail;
	public float AudioMonitorVolume = 1.0f;
	public bool AudioMonitorMute;
}
