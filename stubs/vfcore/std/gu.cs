// Stand-in for the native std type gu, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct gu
	{
	}
}
