// Stand-in for the native std type afc, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct afc
	{
	}
}
