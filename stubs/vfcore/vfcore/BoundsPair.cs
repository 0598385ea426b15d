// Stand-in for the native vfcore type BoundsPair, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct BoundsPair
	{
	}
}
