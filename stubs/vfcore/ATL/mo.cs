// Stand-in for the native ATL type mo, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct mo
	{
	}
}
