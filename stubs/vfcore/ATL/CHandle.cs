// Stand-in for the native ATL type CHandle, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct CHandle
	{
	}
}
