// Stand-in for the native vfcore type RecordKey, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct RecordKey
	{
	}
}
