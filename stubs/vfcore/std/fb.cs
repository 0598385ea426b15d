// Stand-in for the native std type fb, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct fb
	{
	}
}
