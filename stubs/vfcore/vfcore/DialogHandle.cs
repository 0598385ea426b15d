// Stand-in for the native vfcore type DialogHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct DialogHandle
	{
	}
}
