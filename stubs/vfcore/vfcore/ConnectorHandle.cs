// Stand-in for the native vfcore type ConnectorHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct ConnectorHandle
	{
	}
}
