// Stand-in for the native ATL type lq, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct lq
	{
	}
}
