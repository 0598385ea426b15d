// Stand-in for the native ATL type CNilStringData, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct CNilStringData
	{
	}
}
