// Stand-in for the native std type afa, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct afa
	{
	}
}
