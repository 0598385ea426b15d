// Stand-in for the native vfcore type ChannelToken, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct ChannelToken
	{
	}
}
