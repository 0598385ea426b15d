using Braveren.AppFramework;
internal partial class ThumbnailGenerator_ICompile : BaseThumbnailGenerator_NGViewer
{
	protected override string OnGetDebugName(object srcObject)
	{
		ThumbnailInfo_ICompile thumbnailInfo_ICompile = srcObject as ThumbnailInfo_ICompile;
		if (thumbnailInfo_ICompile == null)
		{
			// Returns an empty name for source objects of any other type.
			return "";
		}
		return thumbnailInfo_ICompile._DebugName;
	}

	public ThumbnailGenerator_ICompile(ICompileClipCreator compileClipCreator)
	{
		_compileClipCreator = compileClipCreator;
	}

	/// <summary>
	/// One thumbnail for each compile and position.
	/// </summary>
	protected override unsafe CacheKey OnCreateCacheKey(object srcObject, object requestProps)
	{
		ThumbnailInfo_ICompile info = srcObject as ThumbnailInfo_ICompile;
		if (info == null || info._iCompile == null)
		{
			return new CacheKey(GetType(), 0);
		}
		return new CacheKey(GetType(), ((long)info._iCompile.GetNative()).GetHashCode() ^ info._position.GetHashCode());
	}

	/// <summary>
	/// The creator compiles the clip of the info's compile object, which is let go at once, as
	/// nothing here renders it; false when there is none.
	/// </summary>
	protected override unsafe bool OnCreateICompile(object srcObject, ViewHandle* cpClip, mtime* tPosition, mtime* tMI, mtime* tMO)
	{
		ThumbnailInfo_ICompile info = srcObject as ThumbnailInfo_ICompile;
		if (info == null || info._iCompile == null || _compileClipCreator == null)
		{
			return false;
		}
		CPNGObject* clip = _compileClipCreator.CreateCompileClip(null, (CPNGObject*)info._iCompile.GetNative(), tMI, tMO, tPosition);
		new NativeRootObject().op_Assign(clip).Dispose();
		return clip != null;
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
