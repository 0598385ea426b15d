// Stand-in for the native ATL type hi, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct hi
	{
	}
}
