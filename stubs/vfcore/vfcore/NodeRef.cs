// Stand-in for the native vfcore type NodeRef, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct NodeRef
	{
	}
}
