// Stand-in for the native vfcore type GatewayHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct GatewayHandle
	{
	}
}
