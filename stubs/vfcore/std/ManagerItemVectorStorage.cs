// Stand-in for the native std type ManagerItemVectorStorage, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct ManagerItemVectorStorage
	{
	}
}
