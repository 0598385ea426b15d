// Stand-in for the native std type KeyFrameConstIterator, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct KeyFrameConstIterator
	{
	}
}
