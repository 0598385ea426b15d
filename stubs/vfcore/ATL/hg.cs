// Stand-in for the native ATL type hg, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct hg
	{
	}
}
