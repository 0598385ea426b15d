namespace A_TransformService {
/// <summary>
/// Part of CExportModuleUtils class. Contains the match of a preset with the video format of the
/// exported document.
/// </summary>
public partial class CExportModuleUtils
{
	/// <summary>
	/// A preset fits when each of its masks is empty or lists the format's value: the aspect mask the
	/// display aspect ("4:3" or "16:9"), the timecode mask the frame rate's standard ("PAL" for 25 or 50
	/// frames a second, else "NTSC"); entries are separated by ';' or ','. Without a known format
	/// every preset fits.
	/// </summary>
	public static bool IsPresetAvailable(Braveren.TaltaNia.IOperatorPreset preset, System.ValueType videoFormat)
	{
		if (preset == null || !(videoFormat is Braveren.TaltaNia.VideoFormat))
			return true;

		Braveren.TaltaNia.VideoFormat format = (Braveren.TaltaNia.VideoFormat)videoFormat;
		if (format.PixelX.HasValue && format.PixelY.HasValue && format.PixelY.Value != 0)
		{
			double aspect = format.PixelX.Value * (format.PixelAspect ?? 1.0) / format.PixelY.Value;
			if (!MaskLists(preset.PresetAspectMask, aspect >= 1.5 ? "16:9" : "4:3"))
				return false;
		}
		double frameLength = format.FrameLength.Seconds;
		if (frameLength > 0)
		{
			double fps = System.Math.Round(1.0 / frameLength);
			if (!MaskLists(preset.PresetTimecodeMask, fps == 25 || fps == 50 ? "PAL" : "NTSC"))
				return false;
		}
		return true;
	}

	private static bool MaskLists(string mask, string value)
	{
		if (string.IsNullOrEmpty(mask))
			return true;
		foreach (string entry in mask.Split(';', ','))
		{
			if (string.Equals(entry.Trim(), value, System.StringComparison.OrdinalIgnoreCase))
				return true;
		}
		return false;
	}
}
}
