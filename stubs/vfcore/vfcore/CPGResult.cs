// Stand-in for the native vfcore type CPGResult, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct CPGResult
	{
	}
}
