/*
 * Decides whether the "delete" menu item is shown for a tree row. It starts Visible and collapses
 * it in three cases: any node whose data is unset, a root or chapter node with data, and a
 * chapter-navigation node. A null item leaves it Visible.
 */
using System;
using System.Windows;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Cyrofen.MyDVDApp.Models.DVDProject;

namespace Cyrofen.MyDVDApp.Models
{
    [ValueConversion(typeof(UEDVDMenuTreeItemData), typeof(Visibility))]
    public sealed class UEDVDMenuTreeNodeOperationShowDeleteMenuItemConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var visibility = Visibility.Visible;
            var treeItemData = (UEDVDMenuTreeItemData)value;
            if (treeItemData != null)
            {
                var menuNodeType = treeItemData.DSMenuNodeType;
                // Root and chapter nodes with data are never deletable.
                if ((menuNodeType == UEDVDMenuTreeNodeType.RootNode || menuNodeType == UEDVDMenuTreeNodeType.ChapterNode) &&
                    treeItemData.HasBeenSetData)
                {
                    visibility = Visibility.Collapsed;
                }
                else if(!treeItemData.HasBeenSetData)
                {
                    // Any node without data collapses here, whatever its type.
                    visibility = Visibility.Collapsed;
                }

                // Runs after the branches above, so chapter-navigation nodes collapse even when
                // their data is set.
                if (visibility == Visibility.Visible && menuNodeType == UEDVDMenuTreeNodeType.ChapterNavigationNode)
                {
                    visibility = Visibility.Collapsed;
                }
            }

            // For example, a menu or title node with data set is the only kind of result that
            // stays Visible.
            return visibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
