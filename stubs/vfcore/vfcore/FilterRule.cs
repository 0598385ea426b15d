// Stand-in for the native vfcore type FilterRule, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct FilterRule
	{
	}
}
