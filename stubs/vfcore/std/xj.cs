// Stand-in for the native std type xj, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct xj
	{
	}
}
