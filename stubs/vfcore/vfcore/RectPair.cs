// Stand-in for the native vfcore type RectPair, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct RectPair
	{
	}
}
