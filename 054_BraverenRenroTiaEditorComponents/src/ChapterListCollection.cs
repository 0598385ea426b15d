/*
 * Observable list of chapter items that can also raise parameterless z-order update and refresh
 * notifications for listeners.
 */
using System.Collections.ObjectModel;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
	public class ChapterListCollection : ObservableCollection< IChapterListItem >
	{
		public event ListUpdateZOrderHandler ListUpdateZOrder;
		public event ListRefreshHandler ListRefresh;
		
		public void UpdateZOrder()
		{
			// Nothing happens when no handler is attached.
			if (ListUpdateZOrder != null)
				ListUpdateZOrder();
		}

		public void Refresh()
		{
			if (ListRefresh != null)
				ListRefresh();
		}
	}
}
