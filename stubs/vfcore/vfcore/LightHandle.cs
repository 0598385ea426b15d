// Stand-in for the native vfcore type LightHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct LightHandle
	{
	}
}
