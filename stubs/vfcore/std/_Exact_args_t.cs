// Stand-in for the native std type _Exact_args_t, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct _Exact_args_t
	{
	}
}
