// Stand-in for the native std type fq, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct fq
	{
	}
}
