// Stand-in for the native std type xb, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct xb
	{
	}
}
