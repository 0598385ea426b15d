// Stands in for the Windows API Code Pack's ShellThumbnail: the picture itself for an image file, none for other files (no shell thumbnail handlers here).
using System;
using System.Windows.Media.Imaging;

namespace Microsoft.WindowsAPICodePack.Shell
{
	public class ShellThumbnail
	{
		private readonly string _path;

		internal ShellThumbnail(string path)
		{
			_path = path;
		}

		public BitmapSource LargeBitmapSource
		{
			get
			{
				try
				{
					BitmapImage image = new BitmapImage();
					image.BeginInit();
					image.CacheOption = BitmapCacheOption.OnLoad;
					image.DecodePixelWidth = 256;
					image.UriSource = new Uri(_path, UriKind.Absolute);
					image.EndInit();
					return image;
				}
				catch (NotSupportedException)
				{
					return null;
				}
			}
		}
	}
}
