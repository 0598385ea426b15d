// Stand-in for the native ATL type hj, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct hj
	{
	}
}
