// Stand-in for the native ATL type CAtlComModule, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct CAtlComModule
	{
	}
}
