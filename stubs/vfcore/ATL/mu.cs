// Stand-in for the native ATL type mu, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct mu
	{
	}
}
