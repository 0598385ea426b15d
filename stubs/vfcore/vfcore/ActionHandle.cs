// Stand-in for the native vfcore type ActionHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct ActionHandle
	{
	}
}
