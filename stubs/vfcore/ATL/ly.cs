// Stand-in for the native ATL type ly, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct ly
	{
	}
}
