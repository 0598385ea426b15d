// Stand-in for the native vfcore type be, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct be
	{
	}
}
