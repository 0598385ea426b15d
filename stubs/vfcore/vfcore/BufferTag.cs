// Stand-in for the native vfcore type BufferTag, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct BufferTag
	{
	}
}
