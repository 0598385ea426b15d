// Stand-in for the native vfcore type fp, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct fp
	{
	}
}
