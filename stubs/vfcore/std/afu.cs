// Stand-in for the native std type afu, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct afu
	{
	}
}
