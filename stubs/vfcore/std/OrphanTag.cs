// Stand-in for the native std type OrphanTag, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct OrphanTag
	{
	}
}
