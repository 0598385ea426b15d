// Stand-in for the native vfcore type bf, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct bf
	{
	}
}
