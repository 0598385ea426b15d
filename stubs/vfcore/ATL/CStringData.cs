// Stand-in for the native ATL type CStringData, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct CStringData
	{
	}
}
