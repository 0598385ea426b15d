// Stand-in for the native vfcore type TransportHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct TransportHandle
	{
	}
}
