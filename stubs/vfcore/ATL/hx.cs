// Stand-in for the native ATL type hx, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct hx
	{
	}
}
