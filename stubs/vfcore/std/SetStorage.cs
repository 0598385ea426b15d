// Stand-in for the native std type SetStorage, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct SetStorage
	{
	}
}
