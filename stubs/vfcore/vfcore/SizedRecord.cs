// Stand-in for the native vfcore type SizedRecord, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct SizedRecord
	{
	}
}
