// Stand-in for the native std type hb, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct hb
	{
	}
}
