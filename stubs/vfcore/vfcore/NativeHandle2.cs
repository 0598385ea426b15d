// Stand-in for the native vfcore type NativeHandle2, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct NativeHandle2
	{
	}
}
