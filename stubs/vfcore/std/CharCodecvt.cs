// Stand-in for the native std type CharCodecvt, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct CharCodecvt
	{
	}
}
