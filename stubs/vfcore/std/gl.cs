// Stand-in for the native std type gl, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct gl
	{
	}
}
