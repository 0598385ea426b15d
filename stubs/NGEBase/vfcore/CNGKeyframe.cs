// Stand-in for the native keyframe that 009's KeyFrameHandle holds; the handle only carries its pointer.
namespace vfcore
{
	public struct CNGKeyframe
	{
	}
}
