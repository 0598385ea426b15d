// Stand-in for the native test object CUnmanaged, which the glue only handles by pointer.
namespace vfcore
{
	public struct CUnmanaged
	{
	}
}
