// Stand-in for the native vfcore type CGUID, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct CGUID
	{
	}
}
