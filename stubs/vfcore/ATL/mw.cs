// Stand-in for the native ATL type mw, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct mw
	{
	}
}
