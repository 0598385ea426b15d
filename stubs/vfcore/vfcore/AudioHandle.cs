// Stand-in for the native vfcore type AudioHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct AudioHandle
	{
	}
}
