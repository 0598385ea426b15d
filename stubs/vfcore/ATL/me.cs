// Stand-in for the native ATL type me, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct me
	{
	}
}
