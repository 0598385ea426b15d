// Stand-in for the native vfcore type ft, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct ft
	{
	}
}
