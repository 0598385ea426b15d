/*
 * Lets player notifications run on a WPF Dispatcher's thread: BeginInvoke queues the delegate at
 * Normal priority and returns without waiting.
 */
using System;
using System.Windows.Threading;
using PS = Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
	public class UIDispatcher : PS.IPlayerNotificationDispatcher
	{
		private Dispatcher _dispatcher;

		public UIDispatcher(Dispatcher dp)
		{
			_dispatcher = dp;
		}

		public void BeginInvoke(Delegate d, object a, object b)
		{
			// The delegate is called with a, then b.
			_dispatcher.BeginInvoke(DispatcherPriority.Normal, d, a, new object[] { b });
		}
	}
}
