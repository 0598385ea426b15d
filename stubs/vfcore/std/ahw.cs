// Stand-in for the native std type ahw, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct ahw
	{
	}
}
