// Stand-in for the native vfcore type PipeHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct PipeHandle
	{
	}
}
