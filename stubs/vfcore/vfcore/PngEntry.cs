// Stand-in for the native vfcore type PngEntry, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct PngEntry
	{
	}
}
