// Stand-in for the native std type LocaleState, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct LocaleState
	{
	}
}
