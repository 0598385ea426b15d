// Stand-in for the native vfcore type filetime, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct filetime
	{
	}
}
