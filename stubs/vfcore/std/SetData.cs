// Stand-in for the native std type SetData, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct SetData
	{
	}
}
