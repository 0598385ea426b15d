// Stand-in for the native vfcore type fw, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct fw
	{
	}
}
