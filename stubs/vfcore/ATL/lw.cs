// Stand-in for the native ATL type lw, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct lw
	{
	}
}
