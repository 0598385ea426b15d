// Stand-in for the native ATL type ms, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct ms
	{
	}
}
