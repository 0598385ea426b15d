// Stand-in for the native ATL type lj, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct lj
	{
	}
}
