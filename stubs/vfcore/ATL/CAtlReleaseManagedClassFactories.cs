// Stand-in for the native ATL type CAtlReleaseManagedClassFactories, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct CAtlReleaseManagedClassFactories
	{
	}
}
