// Stand-in for the native std type hd, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct hd
	{
	}
}
