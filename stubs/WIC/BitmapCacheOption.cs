// Stand-in for the WIC decoder cache options of System.Windows.Media.Imaging.
namespace System.Windows.Media.Imaging
{
	public enum BitmapCacheOption
	{
		Default = 0,
		OnDemand = 0,
		OnLoad = 1,
		None = 2
	}
}
