// Stand-in for the native ATL type ln, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct ln
	{
	}
}
