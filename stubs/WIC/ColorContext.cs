// Stand-in for a WIC colour context; the stand-in keeps no colour profiles.
namespace System.Windows.Media
{
	public class ColorContext
	{
	}
}
