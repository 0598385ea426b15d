// Stand-in for the native std type ValueVector, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct ValueVector
	{
	}
}
