// Stand-in for the native vfcore type SessionHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct SessionHandle
	{
	}
}
