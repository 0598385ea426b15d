// Stand-in for the native ATL type ma, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct ma
	{
	}
}
