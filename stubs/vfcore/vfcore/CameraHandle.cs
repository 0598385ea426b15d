// Stand-in for the native vfcore type CameraHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct CameraHandle
	{
	}
}
