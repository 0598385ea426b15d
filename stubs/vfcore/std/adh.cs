// Stand-in for the native std type adh, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct adh
	{
	}
}
