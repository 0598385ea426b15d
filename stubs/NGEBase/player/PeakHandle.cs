// Stand-in for the native side of PeakHandle: the peak query command pointer it holds and lets go.
unsafe partial class PeakHandle
{
	private void ors()
	{
		DisposableInstanceTracker.RemoveInstance(this);
		_t = null;
	}
}
