// Stand-in for the native std type ds, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct ds
	{
		public struct _Bxty
		{
		}
	}
}
