// Stand-in for the native ATL type lf, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct lf
	{
	}
}
