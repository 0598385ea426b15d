// Stand-in for the native vfcore type CursorHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct CursorHandle
	{
	}
}
