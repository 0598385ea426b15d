// Stand-in for the native std type WideStringStorage, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct WideStringStorage
	{
		public struct _Bxty
		{
		}
	}
}
