// Stand-in for the native vfcore clip object el, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct el
	{
	}
}
