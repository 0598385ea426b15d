// Stand-in for the native vfcore type fv, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct fv
	{
	}
}
