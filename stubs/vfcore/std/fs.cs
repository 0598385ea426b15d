// Stand-in for the native std type fs, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct fs
	{
	}
}
