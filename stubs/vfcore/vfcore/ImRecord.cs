// Stand-in for the native vfcore type ImRecord, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct ImRecord
	{
	}
}
