// Stand-in for the native ATL type mk, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct mk
	{
	}
}
