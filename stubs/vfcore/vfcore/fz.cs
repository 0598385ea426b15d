// Stand-in for the native vfcore type fz, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct fz
	{
	}
}
