// Stand-in for the native vfcore type VideoFormatMatcher, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct VideoFormatMatcher
	{
	}
}
