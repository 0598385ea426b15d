// Stand-in for the native std type ge, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct ge
	{
	}
}
