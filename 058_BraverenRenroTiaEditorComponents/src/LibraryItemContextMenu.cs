/*
 * Builds its menu entries each time it opens, by handing itself to the item control it was opened
 * on.
 */
using System.Windows.Controls;
using System.Windows;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
	public class LibraryItemContextMenu : ContextMenu
	{
		public LibraryItemContextMenu()
        {
			this.Opened += new RoutedEventHandler(OnItemContextMenuOpened);
        }

		void OnItemContextMenuOpened(object sender, RoutedEventArgs e)
		{
Dbg.Traceln("LibraryItemContextMenu.OnItemContextMenuOpened()");
			ContextMenu cm = sender as ContextMenu;
			// The placement target is the item control that right-clicked, and that control
			// supplies the actions.
			BrowserItemControlBase ic = cm.PlacementTarget as BrowserItemControlBase;
			ic.FillActionMenu(cm);
		}
	}
}
