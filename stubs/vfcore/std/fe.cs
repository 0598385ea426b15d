// Stand-in for the native std type fe, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct fe
	{
	}
}
