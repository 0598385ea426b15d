// Stand-in for the native ATL type hw, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct hw
	{
	}
}
