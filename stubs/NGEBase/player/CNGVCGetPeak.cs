// Stand-in for the native audio peak query command of the engine's real-time player, which the C++/CLI glue only handles by pointer.
public struct CNGVCGetPeak
{
	private int _unused;
}
