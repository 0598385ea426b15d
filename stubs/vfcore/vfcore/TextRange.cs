// Stand-in for the native vfcore type TextRange, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct TextRange
	{
	}
}
