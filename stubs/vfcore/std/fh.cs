// Stand-in for the native std type fh, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct fh
	{
	}
}
