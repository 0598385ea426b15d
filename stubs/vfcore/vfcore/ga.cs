// Stand-in for the native vfcore type ga, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct ga
	{
	}
}
