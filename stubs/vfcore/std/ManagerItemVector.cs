// Stand-in for the native std type ManagerItemVector, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct ManagerItemVector
	{
	}
}
