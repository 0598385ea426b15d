// Stand-in for the native vfcore type fk, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct fk
	{
	}
}
