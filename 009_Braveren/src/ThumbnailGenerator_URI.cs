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
}
