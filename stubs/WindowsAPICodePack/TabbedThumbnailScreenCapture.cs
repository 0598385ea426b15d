// Stands in for the Windows API Code Pack's TabbedThumbnailScreenCapture: a capture of a window; here a blank bitmap of the window's size (no window system to copy from).
using System;
using System.Drawing;

namespace Microsoft.WindowsAPICodePack.Taskbar
{
	public static class TabbedThumbnailScreenCapture
	{
		public static Bitmap GrabWindowBitmap(IntPtr windowHandle, Size bitmapSize)
		{
			return new Bitmap(Math.Max(1, bitmapSize.Width), Math.Max(1, bitmapSize.Height));
		}
	}
}
