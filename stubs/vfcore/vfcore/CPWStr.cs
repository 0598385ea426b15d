// Stand-in for the native vfcore type CPWStr, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct CPWStr
	{
	}
}
