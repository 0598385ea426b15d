// Stand-in for the native vfcore type fl, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct fl
	{
	}
}
