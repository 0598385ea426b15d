// Stand-in for the native vfcore type GraphNode, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct GraphNode
	{
	}
}
