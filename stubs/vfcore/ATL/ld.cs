// Stand-in for the native ATL type ld, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct ld
	{
	}
}
