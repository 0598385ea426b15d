// Stand-in for the native vfcore type HookHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct HookHandle
	{
	}
}
