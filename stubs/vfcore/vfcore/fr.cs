// Stand-in for the native vfcore type fr, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct fr
	{
	}
}
