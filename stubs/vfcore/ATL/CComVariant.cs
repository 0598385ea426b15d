// Stand-in for the native ATL type CComVariant, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct CComVariant
	{
	}
}
