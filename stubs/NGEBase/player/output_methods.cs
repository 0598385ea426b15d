// Stand-in for the native output calls of the engine's real-time player: without a renderer the output takes the settings and shows nothing.
using Braveren.TaltaNia;

internal static class output_methods
{
	internal static void set_video_parameters(OutputHandle output, int resolutionX, int resolutionY, double aspectRatio, VInterlace interlace, eStereoscopicType stereoscopic)
	{
	}

	internal static void set_framerate_param(OutputHandle output, double frequency)
	{
	}
}
