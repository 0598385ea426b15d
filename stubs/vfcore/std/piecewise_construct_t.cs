// Stand-in for the native std type piecewise_construct_t, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct piecewise_construct_t
	{
	}
}
