// Stand-in for the native vfcore type MenuBinding, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct MenuBinding
	{
	}
}
