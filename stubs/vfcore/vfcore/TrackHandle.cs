// Stand-in for the native vfcore type TrackHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct TrackHandle
	{
	}
}
