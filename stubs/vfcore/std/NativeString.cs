// Stand-in for the native std type NativeString, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct NativeString
	{
	}
}
