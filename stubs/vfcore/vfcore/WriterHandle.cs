// Stand-in for the native vfcore type WriterHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct WriterHandle
	{
	}
}
