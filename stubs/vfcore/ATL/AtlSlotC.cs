// Stand-in for the native ATL type AtlSlotC, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct AtlSlotC
	{
	}
}
