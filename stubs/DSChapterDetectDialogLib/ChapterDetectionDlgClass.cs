// Stands in for the chapter-detection COM library (finds scene changes in a title's video and saves chapter thumbnails). No decoder here: no thumbnail is extracted or saved.
using GraphBuilderLib;

namespace DSChapterDetectDialogLib
{
	public class ChapterDetectionDlgClass
	{
		public void ExtractThumbnail(object production, VCEGraphManager graphManager, double position, string picturePath)
		{
		}

		public void SaveChapterThumbnail(VCEGraphManager graphManager, double position)
		{
		}
	}
}
