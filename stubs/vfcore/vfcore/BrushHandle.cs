// Stand-in for the native vfcore type BrushHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct BrushHandle
	{
	}
}
