// Stand-in for the native std type KeyFrameAllocator, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct KeyFrameAllocator
	{
	}
}
