// Stand-in for the native vfcore type DispatchHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct DispatchHandle
	{
	}
}
