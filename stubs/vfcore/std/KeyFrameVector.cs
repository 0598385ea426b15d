// Stand-in for the native std type KeyFrameVector, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct KeyFrameVector
	{
	}
}
