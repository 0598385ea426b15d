// Stand-in for the native vfcore type PaletteRef, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct PaletteRef
	{
	}
}
