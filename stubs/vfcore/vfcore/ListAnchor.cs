// Stand-in for the native vfcore type ListAnchor, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct ListAnchor
	{
	}
}
