// Stand-in for the native vfcore type tagXMLFLAGMAP, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct tagXMLFLAGMAP
	{
	}
}
