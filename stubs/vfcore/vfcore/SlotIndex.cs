// Stand-in for the native vfcore type SlotIndex, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct SlotIndex
	{
	}
}
