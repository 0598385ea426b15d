// Stand-in for the native video engine's runtime entry points called by the system part; it keeps the runtime settings it is given and renders nothing.
using System;
using Braveren.TaltaNia;

/// <summary>
/// The settings setters store an enumeration's integer value, which the getters hand back. Other
/// calls keep only the active flag, the image memory and the render path, and return fixed results:
/// success, zero, no output names, no Direct3D device, and no stereo hardware whatever the settings
/// hold.
/// </summary>
public static class NGEngine
{
	private static readonly NGRuntimeSettings _runtimeSettings = new NGRuntimeSettings();
	private static bool _active;
	private static int _memoryForImages;
	private static string _renderPath;

	public static NGRuntimeSettings GetRuntimeSettings() { return _runtimeSettings; }

	public static bool Activate(bool active) { _active = active; return true; }
	public static bool Flush() { return true; }
	public static void Recompile() { }
	public static void ExitRuntime() { }
	public static void SetBackgroundRenderMode() { }
	public static void SetMemoryForImages(int value) { _memoryForImages = value; }
	public static void SetRenderPath(MarshalStringW path) { _renderPath = path.Value; }
	public static string GetRenderPath() { return _renderPath; }

	public static bool DeleteRenderFiles() { return true; }
	public static int GetWorkTime() { return 0; }
	public static int PauseBackgroundRender(bool pause) { return 0; }
	public static void SetBackgroundRenderFrame(long frame) { }
	public static string[] GetHWOutputNames() { return new string[0]; }
	public static void ForceCPUDisplay(bool active) { }
	public static bool CheckD3DDevice() { return false; }
	public static int AutoDetectHardwareAcceleration() { return 0; }

	public static void SetStillFieldDisplay(NGRuntimeSettings s, Enum value) { s.StillFieldDisplay = Convert.ToInt32(value); }
	public static int GetStillFieldDisplay(NGRuntimeSettings s) { return s.StillFieldDisplay; }
	public static void SetDisplayQuality(NGRuntimeSettings s, Enum value) { s.DisplayQuality = Convert.ToInt32(value); }
	public static int GetDisplayQuality(NGRuntimeSettings s) { return s.DisplayQuality; }
	public static void SetProcessingQuality(NGRuntimeSettings s, Enum value) { s.ProcessingQuality = Convert.ToInt32(value); }
	public static int GetProcessingQuality(NGRuntimeSettings s) { return s.ProcessingQuality; }
	public static void SetBGRender(NGRuntimeSettings s, bool value) { s.BGRender = value; }
	public static bool GetBGRender(NGRuntimeSettings s) { return s.BGRender; }
	public static void SetBGRenderWhilePlay(NGRuntimeSettings s, Enum value) { s.BGRenderWhilePlay = Convert.ToInt32(value); }
	public static int GetBGRenderWhilePlay(NGRuntimeSettings s) { return s.BGRenderWhilePlay; }
	public static void SetRenderYellow(NGRuntimeSettings s, int value) { s.RenderYellow = value; }
	public static int GetRenderYellow(NGRuntimeSettings s) { return s.RenderYellow; }
	public static void SetHWOutput(NGRuntimeSettings s, uint value) { s.HWOutput = value; }
	public static uint GetHWOutput(NGRuntimeSettings s) { return s.HWOutput; }
	public static void SetHWOutStandard(NGRuntimeSettings s, Enum value) { s.HWOutStandard = Convert.ToInt32(value); }
	public static int GetHWOutStandard(NGRuntimeSettings s) { return s.HWOutStandard; }
	public static void SetDefaultViewingMode(NGRuntimeSettings s, Enum value) { s.DefaultViewingMode = Convert.ToInt32(value); }
	public static int GetDefaultViewingMode(NGRuntimeSettings s) { return s.DefaultViewingMode; }
	public static int GetStereoHardware(NGRuntimeSettings s) { return 0; }
	public static void SetStereoHardwareAlwaysOn(NGRuntimeSettings s, bool value) { s.StereoHardwareAlwaysOn = value; }
	public static bool GetStereoHardwareAlwaysOn(NGRuntimeSettings s) { return s.StereoHardwareAlwaysOn; }
	public static void SetThirdPartyCodec(NGRuntimeSettings s, bool value) { s.ThirdPartyCodec = value; }
	public static bool GetThirdPartyCodec(NGRuntimeSettings s) { return s.ThirdPartyCodec; }
	public static void SetHardwareAcceleration(NGRuntimeSettings s, Enum value) { s.HardwareAcceleration = Convert.ToInt32(value); }
	public static int GetHardwareAcceleration(NGRuntimeSettings s) { return s.HardwareAcceleration; }
	public static void SetFloatingPreviewThumbnail(NGRuntimeSettings s, bool value) { s.FloatingPreviewThumbnail = value; }
	public static bool GetFloatingPreviewThumbnail(NGRuntimeSettings s) { return s.FloatingPreviewThumbnail; }
	public static void SetAudioMonitorVolume(NGRuntimeSettings s, float value) { s.AudioMonitorVolume = value; }
	public static float GetAudioMonitorVolume(NGRuntimeSettings s) { return s.AudioMonitorVolume; }
	public static void SetAudioMonitorMute(NGRuntimeSettings s, bool value) { s.AudioMonitorMute = value; }
	public static bool GetAudioMonitorMute(NGRuntimeSettings s) { return s.AudioMonitorMute; }
}
