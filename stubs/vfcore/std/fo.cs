// Stand-in for the native std type fo, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct fo
	{
	}
}
