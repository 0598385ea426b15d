/*
 * Enables or disables one entry in a nested menu tree, found by a path of item indexes.
 * SetContextMenuEnabled takes the first index from the context menu. SetMenuItemEnabled then walks
 * down one submenu level per remaining index, recursing on a shortened copy of the path until one
 * index is left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public static class ContextMenuHelper
    {
        /// <summary>
        /// Gives null when the menu is missing, has no items, the index is past the end, or the
        /// item is not a UIElement. The index is read as-is against Items.
        /// </summary>
        static UIElement GetContextMenuItem(ItemsControl menu, int nIndex)
        {
            if(menu == null || !menu.HasItems || nIndex >= menu.Items.Count)
                return null;
            return menu.Items[nIndex] as UIElement;
        }

        public static void SetMenuItemEnabled(MenuItem menu, List<int> nIndexs, bool value)
        {
            if(menu == null || nIndexs == null || nIndexs.Count == 0)
                return;

            // Works on a copy so that removing the consumed first index never changes the caller's
            // list.
            var indexClone = new List<int>(nIndexs);

            // A separator or other non-MenuItem entry casts to null here.
            MenuItem outerMenu = GetContextMenuItem(menu, nIndexs[0]) as MenuItem;
            indexClone.RemoveAt(0);
            if(indexClone.Count == 0)
            {
                outerMenu.IsEnabled = value;
                return;
            }

            SetMenuItemEnabled(outerMenu, indexClone, value);
        }

        /// <summary>
        /// For example, the path [2, 1] takes item 2 of the context menu and sets IsEnabled on item
        /// 1 of its submenu.
        /// </summary>
        public static void SetContextMenuEnabled(ContextMenu menu, List<int> nIndexs, bool value)
        {
            if(menu == null || nIndexs == null || nIndexs.Count == 0)
                return;

            var indexClone = new List<int>(nIndexs);

            var outerMenu = GetContextMenuItem(menu, nIndexs[0]) as MenuItem;
            indexClone.RemoveAt(0);
            if(indexClone.Count == 0)
            {
                outerMenu.IsEnabled = value;
                return;
            }

            SetMenuItemEnabled(outerMenu, indexClone, value);
        }
   }
}
