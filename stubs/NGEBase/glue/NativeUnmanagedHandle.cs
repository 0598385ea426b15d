// Stand-in for the native side of NativeUnmanagedHandle: the engine object it holds and lets go.
unsafe partial class NativeUnmanagedHandle
{
	// Lets go of the native object; the engine owns its memory.
	private void ReleaseNative()
	{
		_t = null;
	}
}
