// Stand-in for the native vfcore type ParserState, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct ParserState
	{
	}
}
