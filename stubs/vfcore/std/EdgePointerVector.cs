// Stand-in for the native std type EdgePointerVector, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct EdgePointerVector
	{
	}
}
