// Stand-in for the native vfcore type COSAutoLock, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct COSAutoLock
	{
	}
}
