// Stand-in for the native vfcore type NativeHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct NativeHandle
	{
	}
}
