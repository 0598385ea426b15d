// Stand-in for the native vfcore type ProxyHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct ProxyHandle
	{
	}
}
