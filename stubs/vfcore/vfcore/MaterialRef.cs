// Stand-in for the native vfcore type MaterialRef, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct MaterialRef
	{
	}
}
