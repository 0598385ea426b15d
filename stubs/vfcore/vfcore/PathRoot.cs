// Stand-in for the native vfcore type PathRoot, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct PathRoot
	{
	}
}
