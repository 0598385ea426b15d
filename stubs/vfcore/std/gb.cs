// Stand-in for the native std type gb, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct gb
	{
	}
}
