// Stand-in for the native vfcore type tagCPOVTABL, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct tagCPOVTABL
	{
	}
}
