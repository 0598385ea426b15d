// Stands in for the DSProjectData COM library (the disc-authoring project model): a picture overlay; its media size is read from the picture file.
using System;
using System.IO;

namespace DSProjectData
{
	public class DSMenuOverlay : DSMenuElement, IDSMenuOverlay
	{
		private double _cropX;
		private double _cropY;
		private double _cropWidth;
		private double _cropHeight;

		public DSMenuOverlay(int id, string source, OverlayHighlight highlight, SourceTypes sourceType)
			: base(id)
		{
			Source = source;
			Highlight = highlight;
			SourceType = sourceType;
		}

		public string Source { get; set; }
		public OverlayHighlight Highlight { get; set; }
		public OverlayTypes OverlayType { get; set; }
		public SourceTypes SourceType { get; set; }

		void IDSMenuOverlay.GetPosition(ref float x, ref float y)
		{
			GetPosition(out x, out y);
		}

		public void GetSourceType(ref SourceTypes sourceType, ref int mediaType)
		{
			sourceType = SourceType;
			mediaType = 0;
		}

		public void GetSize(out float width, out float height)
		{
			GetWidthHeight(out width, out height);
		}

		public void SetSize(float width, float height)
		{
			SetWidthHeight(width, height);
		}

		public void GetCropedRect(out double x, out double y, out double width, out double height)
		{
			x = _cropX;
			y = _cropY;
			width = _cropWidth;
			height = _cropHeight;
		}

		public void SetCropedRect(double x, double y, double width, double height)
		{
			_cropX = x;
			_cropY = y;
			_cropWidth = width;
			_cropHeight = height;
		}

		public void TryGetSourceMediaSize(out int width, out int height)
		{
			width = height = 0;
			if (string.IsNullOrEmpty(Source) || !File.Exists(Source))
				return;
			try
			{
				using (System.Drawing.Image image = System.Drawing.Image.FromFile(Source))
				{
					width = image.Width;
					height = image.Height;
				}
			}
			catch (Exception)
			{
			}
		}

		public void ExtractThumbnail(ref IntPtr data, ref int width, ref int height)
		{
			data = IntPtr.Zero;
			width = height = 0;
		}
	}
}
