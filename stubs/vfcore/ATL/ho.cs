// Stand-in for the native ATL type ho, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct ho
	{
	}
}
