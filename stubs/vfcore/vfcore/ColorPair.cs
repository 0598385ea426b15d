// Stand-in for the native vfcore type ColorPair, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct ColorPair
	{
	}
}
