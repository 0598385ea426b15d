// Stand-in for the native ATL type AtlSlotQ, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct AtlSlotQ
	{
	}
}
