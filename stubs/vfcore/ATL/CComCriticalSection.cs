// Stand-in for the native ATL type CComCriticalSection, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct CComCriticalSection
	{
	}
}
