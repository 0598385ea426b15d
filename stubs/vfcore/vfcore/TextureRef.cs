// Stand-in for the native vfcore type TextureRef, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct TextureRef
	{
	}
}
