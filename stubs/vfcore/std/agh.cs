// Stand-in for the native std type agh, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct agh
	{
	}
}
