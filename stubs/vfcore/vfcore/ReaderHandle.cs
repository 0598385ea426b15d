// Stand-in for the native vfcore type ReaderHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct ReaderHandle
	{
	}
}
