// Stand-in for the native vfcore type MapperEntry, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct MapperEntry
	{
	}
}
