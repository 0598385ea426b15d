// Stand-in for the native std type StdPngList, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct StdPngList
	{
	}
}
