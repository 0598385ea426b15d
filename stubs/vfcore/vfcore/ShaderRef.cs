// Stand-in for the native vfcore type ShaderRef, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct ShaderRef
	{
	}
}
