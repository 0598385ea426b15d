// Stand-in for the native std type nothrow_t, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct nothrow_t
	{
	}
}
