// Stand-in for the native vfcore type BridgeHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct BridgeHandle
	{
	}
}
