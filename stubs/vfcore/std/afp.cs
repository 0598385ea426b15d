// Stand-in for the native std type afp, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct afp
	{
	}
}
