/*
 * Decides whether the "add submenu" menu item is shown for a tree row. It starts Collapsed and
 * only switches to Visible when the project has menus (DVDProjectManager.Inst.MenuLess is false)
 * and the node qualifies. A menuless project, or a null item, always yields Collapsed.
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
    public sealed class UEDVDMenuTreeNodeOperationShowAddSubMenuMenuItemConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var visibility = Visibility.Collapsed;
            var treeItemData = (UEDVDMenuTreeItemData)value;
            // MenuLess is read only after the null check, so a null item never touches the project
            // manager.
            if (treeItemData != null && DVDProjectManager.Inst.MenuLess == false)
            {
                var menuNodeType = treeItemData.DSMenuNodeType;
                // Menu, root and navigation nodes always offer the item, whether or not their data
                // has been set.
                if (menuNodeType == UEDVDMenuTreeNodeType.MenuNode ||
                    menuNodeType == UEDVDMenuTreeNodeType.RootNode ||
                    menuNodeType == UEDVDMenuTreeNodeType.NavigationNode)
                {
                    visibility = Visibility.Visible;
                }
                else if(menuNodeType == UEDVDMenuTreeNodeType.IntroNode)
                {
                    //nothing to do; visibilty is collapsed
                }
                else if (!treeItemData.HasBeenSetData)
                {
                    // Other node types, except intro, offer the item only while their data is
                    // still unset. For example, a title node with HasBeenSetData true stays
                    // Collapsed.
                    visibility = Visibility.Visible;
                }
            }      

            // Collapsed removes the item from layout rather than leaving an empty gap.
            return visibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
