// Stand-in for the native std type ValueVectorData, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct ValueVectorData
	{
	}
}
