// Stand-in for the native vfcore type dg, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct dg
	{
	}
}
