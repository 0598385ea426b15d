// Stand-in for the native multicam project converter that S_iaf_NGEBase's MultiCamXMLToProject drives: the engine's memory is real, but without the engine nothing is converted.
using System;
using System.Runtime.InteropServices;

internal static partial class NativeMethods
{
	internal static unsafe void* Allocate(int size)
	{
		return Marshal.AllocHGlobal(size).ToPointer();
	}

	internal static unsafe void Free(void* memory, int size)
	{
		Marshal.FreeHGlobal(new IntPtr(memory));
	}

	internal static unsafe MultiCamProjectConvertEngine* ConstructConvertEngine(MultiCamProjectConvertEngine* memory)
	{
		return memory;
	}

	internal static unsafe void DestructConvertEngine(MultiCamProjectConvertEngine* engine)
	{
	}

	// The converter's settings, tracks, clips and media: without the engine they are not kept.
	internal static unsafe void SetSettings(MultiCamProjectConvertEngine* engine, Cyrofen.TaltaNia.MultiCam.ConvertSetttings settings)
	{
	}

	internal static unsafe void SetTrackInfo(MultiCamProjectConvertEngine* engine, Cyrofen.TaltaNia.MultiCam.TrackInfo trackInfo)
	{
	}

	internal static unsafe void SetClipInfo(MultiCamProjectConvertEngine* engine, string clipType, Cyrofen.TaltaNia.MultiCam.BaseClip clipInfo)
	{
	}

	internal static unsafe void SetMediaInfo(MultiCamProjectConvertEngine* engine, Cyrofen.TaltaNia.MultiCam.MediaInfo mediaInfo)
	{
	}

	internal static unsafe bool Convert(MultiCamProjectConvertEngine* engine, NativeFilePathString materialGroupXmlPath)
	{
		return false;
	}
}
