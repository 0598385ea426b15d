// Stand-in for the native ATL type mm, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct mm
	{
	}
}
