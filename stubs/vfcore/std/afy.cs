// Stand-in for the native std type afy, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct afy
	{
	}
}
