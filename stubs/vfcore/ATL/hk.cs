// Stand-in for the native ATL type hk, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct hk
	{
	}
}
