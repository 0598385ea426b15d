// Stand-in for the native std type ListNode, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct ListNode
	{
	}
}
