// Stand-in for the native side of StateHandle: the state query command pointer it holds and lets go.
unsafe partial class StateHandle
{
	private void orq()
	{
		DisposableInstanceTracker.RemoveInstance(this);
		_t = null;
	}
}
