// Stand-in for the native vfcore type ClipHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct ClipHandle
	{
	}
}
