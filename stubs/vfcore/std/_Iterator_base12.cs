// Stand-in for the native std type _Iterator_base12, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct _Iterator_base12
	{
	}
}
