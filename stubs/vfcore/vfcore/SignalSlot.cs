// Stand-in for the native vfcore type SignalSlot, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct SignalSlot
	{
	}
}
