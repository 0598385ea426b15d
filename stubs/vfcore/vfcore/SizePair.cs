// Stand-in for the native vfcore type SizePair, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct SizePair
	{
	}
}
