// Stand-in for the native vfcore type BlockLink, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct BlockLink
	{
	}
}
