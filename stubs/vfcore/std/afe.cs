// Stand-in for the native std type afe, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct afe
	{
	}
}
