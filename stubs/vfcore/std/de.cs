// Stand-in for the native std type de, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct de
	{
	}
}
