// Stand-in for the native vfcore type CRTObject, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct CRTObject
	{
	}
}
