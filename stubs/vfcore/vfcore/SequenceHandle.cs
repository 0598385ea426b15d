// Stand-in for the native vfcore type SequenceHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct SequenceHandle
	{
	}
}
