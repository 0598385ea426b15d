// Stand-in for the native vfcore type TaskHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct TaskHandle
	{
	}
}
