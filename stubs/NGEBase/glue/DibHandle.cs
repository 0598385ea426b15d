// Stand-in for the native side of DibHandle: the engine bitmap it holds and lets go.
unsafe partial class DibHandle
{
	private void ofe()
	{
		_t = null;
	}
}
