// Stand-in for the native ATL type CComBSTR, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct CComBSTR
	{
	}
}
