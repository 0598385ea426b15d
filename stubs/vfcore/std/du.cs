// Stand-in for the native std type du, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct du
	{
	}
}
