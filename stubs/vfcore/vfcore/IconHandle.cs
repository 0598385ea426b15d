// Stand-in for the native vfcore type IconHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct IconHandle
	{
	}
}
