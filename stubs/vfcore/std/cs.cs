// Stand-in for the native std type cs, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct cs
	{
	}
}
