// Stand-in for the native std type NativeBuffer, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct NativeBuffer
	{
	}
}
