// Stand-in for the native engine's PngQueueItem, which the C++/CLI glue only handles by pointer or passes on.
namespace vfcore
{
	public struct PngQueueItem
	{
	}
}
