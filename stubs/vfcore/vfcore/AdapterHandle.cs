// Stand-in for the native vfcore type AdapterHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct AdapterHandle
	{
	}
}
