// Stand-in for the native vfcore type tagXMLPROPERTY, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct tagXMLPROPERTY
	{
	}
}
