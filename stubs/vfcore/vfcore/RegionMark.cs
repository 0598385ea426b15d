// Stand-in for the native vfcore type RegionMark, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct RegionMark
	{
	}
}
