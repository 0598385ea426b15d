// Stand-in for the native vfcore type fh, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct fh
	{
	}
}
