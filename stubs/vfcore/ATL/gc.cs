// Stand-in for the native ATL type gc, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct gc
	{
	}
}
