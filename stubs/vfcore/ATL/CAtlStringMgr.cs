// Stand-in for the native ATL type CAtlStringMgr, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct CAtlStringMgr
	{
	}
}
