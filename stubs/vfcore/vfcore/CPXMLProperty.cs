// Stand-in for the native vfcore type CPXMLProperty, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct CPXMLProperty
	{
	}
}
