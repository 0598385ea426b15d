// Stand-in for the native ATL type mi, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct mi
	{
	}
}
