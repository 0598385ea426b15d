// Stand-in for the native std type aes, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct aes
	{
	}
}
