// Stand-in for the native vfcore type NativeSize16, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct NativeSize16
	{
	}
}
