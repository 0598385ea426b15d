// Stand-in for the native vfcore type fq, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct fq
	{
	}
}
