// Stand-in for the native std type hc, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct hc
	{
	}
}
