// Stand-in for the native std type KeyFrameVectorStorage, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct KeyFrameVectorStorage
	{
	}
}
