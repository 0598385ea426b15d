/*
 * Chooses a tree row's background brush from its menu tree item data for WPF bindings: black when
 * the bound value is null, otherwise one of three colors. The color depends on the node type and
 * on whether the node's data has been set. Binding is one-way only.
 */
using System;
using System.Windows;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Cyrofen.MyDVDApp.Models.DVDProject;

namespace Cyrofen.MyDVDApp.Models
{
    [ValueConversion(typeof(UEDVDMenuTreeItemData), typeof(SolidColorBrush))]
    public sealed class UEDVDMenuTreeNodeDefaultBackgroundBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            //default color
            //RGB: 0x00;0x00;0x00
            var colorbrush = new System.Windows.Media.SolidColorBrush((Color.FromRgb(0x00, 0x00, 0x00)));
            // A null value passes through the cast and keeps the default black brush; a non-null
            // value of any other type throws InvalidCastException.
            var treeItemData = (UEDVDMenuTreeItemData)value;
            if (treeItemData != null)
            {
                var menuNodeType = treeItemData.DSMenuNodeType;
                // Title nodes with data get green, and menu or root nodes with data get dark
                // green. Every other node type, and any node whose data is not yet set, falls to
                // the blue branch.
                if (menuNodeType == UEDVDMenuTreeNodeType.TitleNode && treeItemData.HasBeenSetData)
                {
                    //Green: #19A951
                    colorbrush = new System.Windows.Media.SolidColorBrush((Color.FromRgb(25, 169, 81)));
                }
                else if ((menuNodeType == UEDVDMenuTreeNodeType.MenuNode || menuNodeType == UEDVDMenuTreeNodeType.RootNode) && 
                    treeItemData.HasBeenSetData)
                {
                    //BakcgoundColor: 1e5b36
                    colorbrush = new System.Windows.Media.SolidColorBrush((Color.FromRgb(30, 91, 54)));
                }
                else
                {
                    //Blue: 5391EB
                    colorbrush = new System.Windows.Media.SolidColorBrush((Color.FromRgb(83, 145, 235)));
                }
            }

            // A new brush is built on every call and never shared between rows.
            return colorbrush;
        }

        /// <summary>
        /// Only source-to-target conversion is supported; a two-way binding that writes back throws
        /// here.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
