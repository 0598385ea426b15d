// Stand-in for the native ATL type AtlSlotJ, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct AtlSlotJ
	{
	}
}
