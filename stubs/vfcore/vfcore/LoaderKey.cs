// Stand-in for the native vfcore type LoaderKey, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct LoaderKey
	{
	}
}
