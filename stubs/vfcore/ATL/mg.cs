// Stand-in for the native ATL type mg, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct mg
	{
	}
}
