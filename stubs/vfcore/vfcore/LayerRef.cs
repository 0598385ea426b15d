// Stand-in for the native vfcore type LayerRef, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct LayerRef
	{
	}
}
