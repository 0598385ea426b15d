// Stand-in for the native vfcore type PointPair, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct PointPair
	{
	}
}
