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
}
