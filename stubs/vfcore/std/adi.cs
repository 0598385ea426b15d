// Stand-in for the native std type adi, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct adi
	{
	}
}
