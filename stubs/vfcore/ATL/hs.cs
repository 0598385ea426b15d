// Stand-in for the native ATL type hs, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct hs
	{
	}
}
