/*
 * Decides whether a tree row's operation button is visible, from two bound values: the row's item
 * data and a bool for the control. It also reads project-wide settings from the DVDProjectManager
 * singleton. A false control flag hides the button whatever the node type. Hidden, not Collapsed,
 * is used, so the button keeps its layout space.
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
    public sealed class UEDVDMenuTreeNodeOperationButtonVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var visibility = Visibility.Visible;
            // values[0] may be null, but values[1] must be a boxed bool; a null or any other type
            // throws on unboxing.
            var treeItemData = (UEDVDMenuTreeItemData)values[0];
            var controlVisbility = (bool)values[1];
            if (treeItemData != null)
            {
                var menuNodeType = treeItemData.DSMenuNodeType;
                // Chapter and chapter-navigation rows never show the button.
                if (menuNodeType == UEDVDMenuTreeNodeType.ChapterNode || menuNodeType == UEDVDMenuTreeNodeType.ChapterNavigationNode)
                {
                    visibility = Visibility.Hidden;
                }

                // An intro row hides its button only in an AVCHD project that has menus. For
                // example, an AVCHD project with MenuLess true keeps it visible.
                if(menuNodeType == UEDVDMenuTreeNodeType.IntroNode &&      
                    DVDProjectManager.Inst.ProjectType == MyDVDProjectType.AVCHDProject &&
                    !DVDProjectManager.Inst.MenuLess)
                {
                    visibility = Visibility.Hidden;
                }
            }

            // Checked last, so it overrides every node-type result above.
            if (controlVisbility == false)
            {
                visibility = Visibility.Hidden;
            }

            return visibility;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
