// Stand-in for the native std type _Fake_proxy_ptr_impl, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct _Fake_proxy_ptr_impl
	{
	}
}
