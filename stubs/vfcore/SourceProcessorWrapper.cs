// Stand-in for the native source processor of the content analysis engine. For scene metadata it
// reports a scene at the first frame and wherever the mean luminance jumps between two frames; for
// region-of-interest metadata it reports the whole frame.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public unsafe struct SourceProcessorWrapper
{
	public static readonly Guid SceneMetadataType = new Guid("{6A0C46C4-3B7E-4F43-9E0B-2D3A8C5E1F01}");
	public static readonly Guid RegionOfInterestMetadataType = new Guid("{6A0C46C4-3B7E-4F43-9E0B-2D3A8C5E1F02}");

	/// <summary>
	/// A change of mean luminance (0-255) larger than this starts a new scene.
	/// </summary>
	public const double SceneLumaThreshold = 32.0;

	public Guid MetadataType;

	public static SourceProcessorWrapper* Create(Guid metadataType)
	{
		SourceProcessorWrapper* self = (SourceProcessorWrapper*)Marshal.AllocHGlobal(sizeof(SourceProcessorWrapper));
		self->MetadataType = metadataType;
		return self;
	}

	public static void Destroy(SourceProcessorWrapper* self)
	{
		Marshal.FreeHGlobal((IntPtr)self);
	}

	/// <summary>
	/// Analyzes the content between markIn and markOut (seconds); null when the metadata type is
	/// unknown. Scene results are times in seconds; region results are x, y, width, height in 0..1.
	/// </summary>
	public static IUnknown* Process(SourceProcessorWrapper* self, ContentWrapper* content, double markIn, double markOut)
	{
		if (self->MetadataType == RegionOfInterestMetadataType)
			return IUnknown.Create(new double[] { 0.0, 0.0, 1.0, 1.0 });
		if (self->MetadataType != SceneMetadataType || content->FramesPerSecond == 0)
			return null;

		List<double> scenes = new List<double>();
		for (int i = 0; i < content->FrameCount; i++)
		{
			double time = (double)i / content->FramesPerSecond;
			if (time < markIn || time >= markOut)
				continue;
			if (scenes.Count == 0 || Math.Abs(content->FrameLuma[i] - content->FrameLuma[i - 1]) > SceneLumaThreshold)
				scenes.Add(time);
		}
		return IUnknown.Create(scenes.ToArray());
	}
}
