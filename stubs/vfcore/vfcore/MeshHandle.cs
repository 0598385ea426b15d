// Stand-in for the native vfcore type MeshHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct MeshHandle
	{
	}
}
