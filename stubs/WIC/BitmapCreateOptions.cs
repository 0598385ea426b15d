// Stand-in for the WIC decoder creation options of System.Windows.Media.Imaging.
using System;

namespace System.Windows.Media.Imaging
{
	[Flags]
	public enum BitmapCreateOptions
	{
		None = 0,
		PreservePixelFormat = 1,
		DelayCreation = 2,
		IgnoreColorProfile = 4,
		IgnoreImageCache = 8
	}
}
