// Stand-in for the native std type IntVector, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct IntVector
	{
	}
}
