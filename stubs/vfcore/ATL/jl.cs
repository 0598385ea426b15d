// Stand-in for the native ATL type jl, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct jl
	{
	}
}
