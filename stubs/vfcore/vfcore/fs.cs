// Stand-in for the native vfcore type fs, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct fs
	{
	}
}
