// Stand-in for the native vfcore type SorterKey, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct SorterKey
	{
	}
}
