// Stand-in for the native vfcore type ProviderHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct ProviderHandle
	{
	}
}
