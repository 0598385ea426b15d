// Stand-in for the native vfcore type CHandler, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct CHandler
	{
	}
}
