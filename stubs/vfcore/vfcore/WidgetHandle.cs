// Stand-in for the native vfcore type WidgetHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct WidgetHandle
	{
	}
}
