// Stand-in for the native vfcore type ScopeState, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct ScopeState
	{
	}
}
