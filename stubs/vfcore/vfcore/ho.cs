// Stand-in for the native vfcore type ho, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct ho
	{
	}
}
