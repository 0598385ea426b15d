// Stand-in for the native vfcore type MenuHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct MenuHandle
	{
	}
}
