// Stand-in for the native ATL type ht, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct ht
	{
	}
}
