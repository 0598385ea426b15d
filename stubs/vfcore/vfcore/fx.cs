// Stand-in for the native vfcore type fx, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct fx
	{
	}
}
