// Stand-in for the native ATL type hz, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct hz
	{
	}
}
