// Stand-in for the native std type agj, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct agj
	{
	}
}
