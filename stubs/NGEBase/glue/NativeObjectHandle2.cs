// Stand-in for the native side of NativeObjectHandle2: the native value it holds and lets go.
unsafe partial class NativeObjectHandle2
{
	private void Release()
	{
		_t = null;
	}
}
