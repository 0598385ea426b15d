// Stand-in for the native vfcore type ModelHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct ModelHandle
	{
	}
}
