// Stand-in for the native std type Utf16TraitsBase, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct Utf16TraitsBase
	{
	}
}
