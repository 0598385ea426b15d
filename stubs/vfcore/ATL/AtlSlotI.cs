// Stand-in for the native ATL type AtlSlotI, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct AtlSlotI
	{
	}
}
