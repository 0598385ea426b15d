// Stand-in for the native ATL type ls, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct ls
	{
	}
}
