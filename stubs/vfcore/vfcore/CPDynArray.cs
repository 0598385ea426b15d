// Stand-in for the native vfcore type CPDynArray, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct CPDynArray
	{
	}
}
