// Stand-in for the native vfcore type ObserverHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct ObserverHandle
	{
	}
}
