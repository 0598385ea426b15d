// Stand-in for the native vfcore type CPProperty, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct CPProperty
	{
	}
}
