// Stand-in for the native ATL type jm, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct jm
	{
	}
}
