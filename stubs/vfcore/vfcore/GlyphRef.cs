// Stand-in for the native vfcore type GlyphRef, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct GlyphRef
	{
	}
}
