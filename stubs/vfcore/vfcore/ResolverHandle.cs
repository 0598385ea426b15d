// Stand-in for the native vfcore type ResolverHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct ResolverHandle
	{
	}
}
