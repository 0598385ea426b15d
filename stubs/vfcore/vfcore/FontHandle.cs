// Stand-in for the native vfcore type FontHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct FontHandle
	{
	}
}
