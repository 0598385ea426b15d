// Stand-in for the native vfcore type PngSlot, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct PngSlot
	{
	}
}
