// Stand-in for the native std type dc, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct dc
	{
		public struct _Bxty
		{
		}
	}
}
