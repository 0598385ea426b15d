// Stand-in for the native vfcore type PngNode, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct PngNode
	{
	}
}
