// Stand-in for the native std type BufferBase, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct BufferBase
	{
	}
}
