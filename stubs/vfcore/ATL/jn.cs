// Stand-in for the native ATL type jn, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct jn
	{
	}
}
