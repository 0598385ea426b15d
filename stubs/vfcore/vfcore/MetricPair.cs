// Stand-in for the native vfcore type MetricPair, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct MetricPair
	{
	}
}
