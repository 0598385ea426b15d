using System.Threading;

namespace CompositeCProxy
{
	public abstract partial class CPlayer
	{
		/// <summary>
		/// Wakes the refresh thread for the playee just set; it sees _newPlayee and runs
		/// refreshOnNewPlayee.
		/// </summary>
		protected virtual void OnNewPlayee()
		{
			SetRefreshEvent(false);
		}

		/// <summary>
		/// Asks the refresh thread for a pass (a recompile when force is set) and waits up to timeout
		/// milliseconds until it reports one done; false when it did not in time or the player has no
		/// playee yet.
		/// </summary>
		protected bool WaitForRefresh(int timeout, bool force)
		{
			AutoResetEvent refreshed = _refreshedEvent;
			if (refreshed == null)
			{
				return false;
			}
			SetRefreshEvent(force);
			return refreshed.WaitOne(timeout);
		}
	}
}
