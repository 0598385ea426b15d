// Stand-in for the native ATL type hu, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct hu
	{
	}
}
