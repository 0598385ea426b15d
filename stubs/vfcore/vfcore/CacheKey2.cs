// Stand-in for the native vfcore type CacheKey2, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct CacheKey2
	{
	}
}
