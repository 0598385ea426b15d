// Stand-in for the native std type ListProxy, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct ListProxy
	{
	}
}
