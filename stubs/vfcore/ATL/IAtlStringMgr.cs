// Stand-in for the native ATL type IAtlStringMgr, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct IAtlStringMgr
	{
	}
}
