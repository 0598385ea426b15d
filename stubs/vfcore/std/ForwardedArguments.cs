// Stand-in for the native std type ForwardedArguments, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct ForwardedArguments
	{
	}
}
