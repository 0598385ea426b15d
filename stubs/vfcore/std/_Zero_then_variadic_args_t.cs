// Stand-in for the native std type _Zero_then_variadic_args_t, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct _Zero_then_variadic_args_t
	{
	}
}
