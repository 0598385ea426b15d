// Stands in for the DSProjectData COM library (the disc-authoring project model): a picture overlay on a menu or a button.
using System;

namespace DSProjectData
{
	public interface IDSMenuOverlay : IDSMenuElement
	{
		string Source { get; set; }
		OverlayHighlight Highlight { get; set; }
		OverlayTypes OverlayType { get; set; }
		new void GetPosition(ref float x, ref float y);
		void GetSourceType(ref SourceTypes sourceType, ref int mediaType);
		void GetSize(out float width, out float height);
		void SetSize(float width, float height);
		void GetCropedRect(out double x, out double y, out double width, out double height);
		void SetCropedRect(double x, double y, double width, double height);
		void TryGetSourceMediaSize(out int width, out int height);
		void ExtractThumbnail(ref IntPtr data, ref int width, ref int height);
	}
}
