// Stand-in for the native vfcore type TextSpan, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct TextSpan
	{
	}
}
