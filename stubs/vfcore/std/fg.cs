// Stand-in for the native std type fg, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct fg
	{
	}
}
