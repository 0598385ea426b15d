// Stand-in for the native std type PathVector, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct PathVector
	{
	}
}
