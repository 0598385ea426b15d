// Stand-in for the native vfcore type VectorPair, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct VectorPair
	{
	}
}
