// Stand-in for the native ATL type hh, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct hh
	{
	}
}
