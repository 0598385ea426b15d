// Stand-in for the native state query command of the engine's real-time player, which the C++/CLI glue only handles by pointer.
public struct CNGVCGetState
{
	private int _unused;
}
