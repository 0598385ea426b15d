// Stand-in for the native vfcore type CPTCDib, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct CPTCDib
	{
	}
}
