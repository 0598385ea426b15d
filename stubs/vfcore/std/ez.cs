// Stand-in for the native std type ez, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct ez
	{
	}
}
