// Stand-in for the native std type yp, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct yp
	{
	}
}
