// Stand-in for the native vfcore type QueryKey, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct QueryKey
	{
	}
}
