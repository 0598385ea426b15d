// Stand-in for the native std type ValueVectorAlt, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct ValueVectorAlt
	{
	}
}
