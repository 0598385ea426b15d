// Stand-in for the native std type OwnedBuffer, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct OwnedBuffer
	{
	}
}
