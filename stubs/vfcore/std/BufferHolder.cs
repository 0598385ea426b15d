// Stand-in for the native std type BufferHolder, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct BufferHolder
	{
	}
}
