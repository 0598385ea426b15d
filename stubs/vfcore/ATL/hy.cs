// Stand-in for the native ATL type hy, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct hy
	{
	}
}
