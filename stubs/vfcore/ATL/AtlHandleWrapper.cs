// Stand-in for the native ATL type AtlHandleWrapper, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct AtlHandleWrapper
	{
	}
}
