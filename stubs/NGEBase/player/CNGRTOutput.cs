// Stand-in for the native output of the engine's real-time player, which the C++/CLI glue only handles by pointer.
public struct CNGRTOutput
{
	private int _unused;
}
