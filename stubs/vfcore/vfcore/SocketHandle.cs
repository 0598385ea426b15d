// Stand-in for the native vfcore type SocketHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct SocketHandle
	{
	}
}
