// Stand-in for the native vfcore type MarkerPair, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct MarkerPair
	{
	}
}
