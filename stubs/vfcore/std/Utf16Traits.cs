// Stand-in for the native std type Utf16Traits, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct Utf16Traits
	{
	}
}
