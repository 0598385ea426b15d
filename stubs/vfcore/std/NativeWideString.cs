// Stand-in for the native std type NativeWideString, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct NativeWideString
	{
	}
}
