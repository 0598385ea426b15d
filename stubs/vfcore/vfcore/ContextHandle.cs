// Stand-in for the native vfcore type ContextHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct ContextHandle
	{
	}
}
