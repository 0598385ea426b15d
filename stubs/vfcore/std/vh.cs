// Stand-in for the native std type vh, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct vh
	{
	}
}
