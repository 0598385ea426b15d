// Stand-in for the native ATL type hq, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct hq
	{
	}
}
