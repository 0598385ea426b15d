// Stand-in for the native ATL type AtlSlotF, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct AtlSlotF
	{
	}
}
