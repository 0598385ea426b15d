// Stand-in for the native vfcore type LexerToken, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct LexerToken
	{
	}
}
