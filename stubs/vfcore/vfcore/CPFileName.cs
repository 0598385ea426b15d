// Stand-in for the native vfcore type CPFileName, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct CPFileName
	{
	}
}
