// Stand-in for the native std type fi, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct fi
	{
	}
}
