// Stand-in for the native std type fc, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct fc
	{
	}
}
