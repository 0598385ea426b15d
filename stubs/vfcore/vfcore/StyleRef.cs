// Stand-in for the native vfcore type StyleRef, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct StyleRef
	{
	}
}
