// Stand-in for the native vfcore type NativeTrackList, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct NativeTrackList
	{
	}
}
