// Stand-in for the native vfcore type fu, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct fu
	{
	}
}
