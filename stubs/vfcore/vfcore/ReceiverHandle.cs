// Stand-in for the native vfcore type ReceiverHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct ReceiverHandle
	{
	}
}
