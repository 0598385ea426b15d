// Stand-in for the native ATL type hn, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct hn
	{
	}
}
