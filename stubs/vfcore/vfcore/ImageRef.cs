// Stand-in for the native vfcore type ImageRef, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct ImageRef
	{
	}
}
