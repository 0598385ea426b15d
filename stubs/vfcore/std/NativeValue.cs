// Stand-in for the native std type NativeValue, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct NativeValue
	{
	}
}
