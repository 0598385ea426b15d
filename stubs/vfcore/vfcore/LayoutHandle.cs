// Stand-in for the native vfcore type LayoutHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct LayoutHandle
	{
	}
}
