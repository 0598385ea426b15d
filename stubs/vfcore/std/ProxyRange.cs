// Stand-in for the native std type ProxyRange, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct ProxyRange
	{
	}
}
