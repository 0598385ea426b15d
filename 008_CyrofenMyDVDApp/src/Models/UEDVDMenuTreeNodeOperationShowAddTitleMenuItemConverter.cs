/*
 * A one-way WPF converter that shows the add-title menu item for root, navigation, intro and menu
 * nodes, and for any other node type that is still a placeholder. It returns Collapsed for null,
 * for nodes of another type that hold data, and for an intro node when DVDProjectManager reports
 * an AVCHD menu-less project.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using Cyrofen.MyDVDApp.Utility;
using Cyrofen.MyDVDApp.Models.DVDProject;

namespace Cyrofen.MyDVDApp.Models
{
    [ValueConversion(typeof(UEDVDMenuTreeItemData), typeof(Visibility))]
    public sealed class UEDVDMenuTreeNodeOperationShowAddTitleMenuItemConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType,
                Object parameter, CultureInfo culture)
        {
            Visibility showFlagResult = Visibility.Collapsed;
            // A direct cast, so a non-null value of another type throws InvalidCastException,
            // while null passes through.
            UEDVDMenuTreeItemData itemData = (UEDVDMenuTreeItemData)value;
            if (itemData != null)
            {
                var nodeType = itemData.DSMenuNodeType;
                if (nodeType == UEDVDMenuTreeNodeType.RootNode || nodeType == UEDVDMenuTreeNodeType.NavigationNode || nodeType == UEDVDMenuTreeNodeType.IntroNode || nodeType == UEDVDMenuTreeNodeType.MenuNode)
                {
                    showFlagResult = Visibility.Visible;

                    // This check runs only after the type test, so it can only hide an intro node.
                    if (DVDProjectManager.Inst.IsAVCHDMenuLessProject() == true && nodeType == UEDVDMenuTreeNodeType.IntroNode)
                        showFlagResult = Visibility.Collapsed;
                    
                }
                else if (!itemData.HasBeenSetData)
                {
                    showFlagResult = Visibility.Visible;
                }
            }

            return showFlagResult;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            // Only one-way bindings are supported.
            throw new NotSupportedException();
        }
    }
}
