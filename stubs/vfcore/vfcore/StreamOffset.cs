// Stand-in for the native vfcore type StreamOffset, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct StreamOffset
	{
	}
}
