// Stand-in for the native vfcore type JobHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct JobHandle
	{
	}
}
