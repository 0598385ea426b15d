// Stand-in for the native std type fp, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct fp
	{
	}
}
