// Stand-in for the native vfcore type fm, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct fm
	{
	}
}
