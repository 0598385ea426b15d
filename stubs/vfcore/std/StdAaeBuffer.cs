// Stand-in for the native std type StdAaeBuffer, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct StdAaeBuffer
	{
	}
}
