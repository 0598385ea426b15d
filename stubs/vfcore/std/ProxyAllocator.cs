// Stand-in for the native std type ProxyAllocator, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct ProxyAllocator
	{
	}
}
