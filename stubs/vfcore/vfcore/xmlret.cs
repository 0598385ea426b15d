// Stand-in for the native vfcore type xmlret, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct xmlret
	{
	}
}
