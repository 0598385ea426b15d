// Stand-in for the native vfcore type SpriteHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct SpriteHandle
	{
	}
}
