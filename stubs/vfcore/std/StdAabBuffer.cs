// Stand-in for the native std type StdAabBuffer, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct StdAabBuffer
	{
	}
}
