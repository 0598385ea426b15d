// Stand-in for the native vfcore type COSCriticalSection, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct COSCriticalSection
	{
	}
}
