// Stand-in for the native vfcore type PenHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct PenHandle
	{
	}
}
