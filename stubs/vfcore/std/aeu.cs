// Stand-in for the native std type aeu, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct aeu
	{
	}
}
