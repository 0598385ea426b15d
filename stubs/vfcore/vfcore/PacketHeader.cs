// Stand-in for the native vfcore type PacketHeader, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct PacketHeader
	{
	}
}
