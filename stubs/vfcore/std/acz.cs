// Stand-in for the native std type acz, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct acz
	{
	}
}
