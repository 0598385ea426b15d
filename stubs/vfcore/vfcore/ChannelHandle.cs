// Stand-in for the native vfcore type ChannelHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct ChannelHandle
	{
	}
}
