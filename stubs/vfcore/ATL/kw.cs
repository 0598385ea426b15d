// Stand-in for the native ATL type kw, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct kw
	{
	}
}
