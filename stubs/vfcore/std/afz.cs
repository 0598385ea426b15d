// Stand-in for the native std type afz, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct afz
	{
	}
}
