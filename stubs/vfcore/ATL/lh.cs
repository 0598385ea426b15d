// Stand-in for the native ATL type lh, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct lh
	{
	}
}
