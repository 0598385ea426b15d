// Stand-in for the native vfcore type PngRecord, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct PngRecord
	{
	}
}
