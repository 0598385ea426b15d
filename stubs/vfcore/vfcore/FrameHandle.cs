// Stand-in for the native vfcore type FrameHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct FrameHandle
	{
	}
}
