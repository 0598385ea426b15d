// Stand-in for the native std type afx, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct afx
	{
	}
}
