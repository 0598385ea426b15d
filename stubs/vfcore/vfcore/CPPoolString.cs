// Stand-in for the native vfcore type CPPoolString, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct CPPoolString
	{
	}
}
