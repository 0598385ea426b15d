// Stand-in for the native std type MoveTag, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct MoveTag
	{
	}
}
