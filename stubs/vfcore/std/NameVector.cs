// Stand-in for the native std type NameVector, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct NameVector
	{
	}
}
