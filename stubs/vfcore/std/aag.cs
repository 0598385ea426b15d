// Stand-in for the native std type aag, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct aag
	{
	}
}
