// Stand-in for the native ATL type lu, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct lu
	{
	}
}
