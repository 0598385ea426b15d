// Stand-in for the smart analysis engine's COM interface IVideoSceneTimestampMetadata, which the C++/CLI glue only handles by pointer.
namespace SmartInterfaces
{
	public struct IVideoSceneTimestampMetadata
	{
	}
}
