// Stand-in for the native side of RtObjectHandle: the engine object pointer it holds and lets go.
unsafe partial class RtObjectHandle
{
	private void nlr()
	{
		_t = null;
	}
}
