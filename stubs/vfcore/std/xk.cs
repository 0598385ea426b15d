// Stand-in for the native std type xk, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct xk
	{
	}
}
