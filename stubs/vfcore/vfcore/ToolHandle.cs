// Stand-in for the native vfcore type ToolHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct ToolHandle
	{
	}
}
