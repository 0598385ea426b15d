// Stand-in for the native side of CoreHandle: the engine object pointer it holds and lets go.
unsafe partial class CoreHandle
{
	private void oru()
	{
		DisposableInstanceTracker.RemoveInstance(this);
		_t = null;
	}
}
