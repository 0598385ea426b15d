// Stand-in for the native std type fu, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct fu
	{
	}
}
