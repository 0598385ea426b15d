// Stand-in for the native ATL type mc, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct mc
	{
	}
}
