// Stand-in for the native std type FacetState, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct FacetState
	{
	}
}
