// Stand-in for the native ATL type CAtlException, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct CAtlException
	{
	}
}
