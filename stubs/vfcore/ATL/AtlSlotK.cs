// Stand-in for the native ATL type AtlSlotK, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct AtlSlotK
	{
	}
}
