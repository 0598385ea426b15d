// Stand-in for the native std type StringStorage, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct StringStorage
	{
		public struct _Bxty
		{
		}
	}
}
