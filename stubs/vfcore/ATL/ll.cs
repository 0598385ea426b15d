// Stand-in for the native ATL type ll, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct ll
	{
	}
}
