// Stand-in for the native vfcore type CSearchID, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct CSearchID
	{
	}
}
