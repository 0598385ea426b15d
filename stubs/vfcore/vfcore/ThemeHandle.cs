// Stand-in for the native vfcore type ThemeHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct ThemeHandle
	{
	}
}
