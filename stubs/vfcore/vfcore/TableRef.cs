// Stand-in for the native vfcore type TableRef, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct TableRef
	{
	}
}
