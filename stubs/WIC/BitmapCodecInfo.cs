// Stand-in for WIC codec information; the stand-in knows the JPEG codec only.
using System;

namespace System.Windows.Media.Imaging
{
	public class BitmapCodecInfo
	{
		public static readonly Guid JpegContainerFormat = new Guid("{19e4a5aa-5662-4fc5-a0c0-1758028e1057}");

		public virtual Guid ContainerFormat
		{
			get { return JpegContainerFormat; }
		}

		public virtual string FileExtensions
		{
			get { return ".jpeg,.jpe,.jpg,.jfif,.exif"; }
		}
	}
}
