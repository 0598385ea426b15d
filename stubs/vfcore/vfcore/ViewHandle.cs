// Stand-in for the native vfcore type ViewHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct ViewHandle
	{
	}
}
