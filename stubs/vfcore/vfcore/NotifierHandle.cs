// Stand-in for the native vfcore type NotifierHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct NotifierHandle
	{
	}
}
