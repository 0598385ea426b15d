// Stand-in for the native std type fl, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct fl
	{
	}
}
