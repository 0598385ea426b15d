// Stand-in for the native std type IntBuffer, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct IntBuffer
	{
	}
}
