// Stand-in for the native vfcore type fj, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct fj
	{
	}
}
