// Stand-in for the native vfcore type fn, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct fn
	{
	}
}
