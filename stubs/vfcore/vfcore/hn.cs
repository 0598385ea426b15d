// Stand-in for the native vfcore type hn, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct hn
	{
	}
}
