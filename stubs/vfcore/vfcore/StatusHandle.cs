// Stand-in for the native vfcore type StatusHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct StatusHandle
	{
	}
}
