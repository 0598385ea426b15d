// Stand-in for the native vfcore type AeaRecord, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct AeaRecord
	{
	}
}
