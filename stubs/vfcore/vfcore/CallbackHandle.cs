// Stand-in for the native vfcore type CallbackHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct CallbackHandle
	{
	}
}
