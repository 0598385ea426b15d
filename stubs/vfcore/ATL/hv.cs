// Stand-in for the native ATL type hv, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct hv
	{
	}
}
