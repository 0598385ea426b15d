// Stand-in for the native std type _Container_proxy, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct _Container_proxy
	{
	}
}
