// Stand-in for the native vfcore type bd, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct bd
	{
	}
}
