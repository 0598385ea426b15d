// Stand-in for the native ATL type hm, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct hm
	{
	}
}
