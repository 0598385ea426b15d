// Stand-in for the smart analysis engine's COM interface IMediaMetadata, which the C++/CLI glue only handles by pointer.
namespace SmartInterfaces
{
	public struct IMediaMetadata
	{
	}
}
