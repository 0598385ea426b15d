// Stand-in for the native std type TreeNode, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct TreeNode
	{
	}
}
