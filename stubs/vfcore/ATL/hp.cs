// Stand-in for the native ATL type hp, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct hp
	{
	}
}
