// Stand-in for the native std type dn, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct dn
	{
	}
}
