using System.IO;
using Braveren.AppFramework;
internal partial class ThumbnailGenerator_URI : BaseThumbnailGenerator_NGViewer
{
	protected override string OnGetDebugName(object srcObject)
	{
		ThumbnailInfo_URI thumbnailInfo_URI = srcObject as ThumbnailInfo_URI;
		if (thumbnailInfo_URI == null)
		{
			return "";
		}
		// Only the bare file name, without folder or extension, is used as the debug name.
		return Path.GetFileNameWithoutExtension(thumbnailInfo_URI._filename);
	}

	public ThumbnailGenerator_URI(ICompileClipCreator compileClipCreator)
	{
		_compileClipCreator = compileClipCreator;
	}

	/// <summary>
	/// One thumbnail for each file and position.
	/// </summary>
	protected override unsafe CacheKey OnCreateCacheKey(object srcObject, object requestProps)
	{
		ThumbnailInfo_URI info = srcObject as ThumbnailInfo_URI;
		if (info == null || info._filename == null)
		{
			return new CacheKey(GetType(), 0);
		}
		return new CacheKey(GetType(), info._filename.ToLowerInvariant().GetHashCode() ^ info._position.GetHashCode());
	}

	/// <summary>
	/// The engine opens the file as an object and compiles the clip that shows it; the stand-in
	/// engine opens no file as an object, so there is no clip to compile.
	/// </summary>
	protected override unsafe bool OnCreateICompile(object srcObject, ViewHandle* cpClip, mtime* tPosition, mtime* tMI, mtime* tMO)
	{
		return false;
	}

	/// <summary>
	/// The info's position and marks where it gives them; else the given (automatic) time stays.
	/// </summary>
	protected override unsafe mtime* OnGetPosition(mtime* tPositionOrAuto, object srcObject)
	{
		return GetInfoTime(tPositionOrAuto, (srcObject as BaseThumbnailInfo)?._position);
	}

	protected override unsafe mtime* OnGetMarkIn(mtime* tMIOrAuto, object srcObject)
	{
		return GetInfoTime(tMIOrAuto, (srcObject as BaseThumbnailInfo)?._markIn);
	}

	protected override unsafe mtime* OnGetMarkOut(mtime* tMOOrAuto, object srcObject)
	{
		return GetInfoTime(tMOOrAuto, (srcObject as BaseThumbnailInfo)?._markOut);
	}
}
