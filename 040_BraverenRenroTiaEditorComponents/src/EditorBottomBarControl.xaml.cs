/*
 * Turns a set of bottom-bar element flags into a Visibility, so that XAML can show or collapse
 * each button and each separator border. Convert receives the flags value and a
 * ConverterParameter. The parameter names either a single element, which is shown only when all of
 * its bits are set, or a border, whose visibility follows a small rule over several elements. The
 * user control itself only loads its XAML.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Braveren.AppFramework.WPF;
using System.Windows.Data;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.Util
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class EditorBottomBarVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            EditorBottomBarElements elements = (EditorBottomBarElements)value;

            bool isExist;
            if (parameter is EditorBottomBarElements)
            {
                EditorBottomBarElements element = (EditorBottomBarElements)parameter;
                isExist = IsExist(elements, element);
            }
            else
            {
                // Any parameter that is not an element value is unboxed as a border value, and an
                // unknown border throws ArgumentOutOfRangeException.
                switch ((EditorBottomBarBorderElements)parameter)
                {
                    case EditorBottomBarBorderElements.InfoBorder:
                    {
                        // The info border shows when Advance is set or when neither rotate flag is
                        // set. With only RotateLeft set, it collapses.
                        isExist = IsExist(elements, EditorBottomBarElements.Advance) || !(IsExist(elements, EditorBottomBarElements.RotateLeft) | IsExist(elements, EditorBottomBarElements.RotateRigth));
                        break;
                    }
                    case EditorBottomBarBorderElements.FirstGroupBorder:
                    {
                        // Because | binds tighter than &&, this reads as: no Advance, and at least
                        // one of Info, RotateLeft or RotateRigth.
                        isExist = !IsExist(elements, EditorBottomBarElements.Advance) && IsExist(elements, EditorBottomBarElements.Info) | IsExist(elements, EditorBottomBarElements.RotateLeft) | IsExist(elements, EditorBottomBarElements.RotateRigth);
                        break;
                    }
                    case EditorBottomBarBorderElements.SecondGroupBorder:
                    {
                        isExist = IsExist(elements, EditorBottomBarElements.Ok) | IsExist(elements, EditorBottomBarElements.Cancel) | IsExist(elements, EditorBottomBarElements.FullScreenSplit);
                        break;
                    }
                    case EditorBottomBarBorderElements.ThirdGroupBorder:
                    {
                        // The same precedence applies here. The border is collapsed whenever
                        // LinkedToolTip is set; otherwise it shows if any zoom, navigator or split
                        // element is present.
                        isExist = !IsExist(elements, EditorBottomBarElements.LinkedToolTip) && IsExist(elements, EditorBottomBarElements.Zoom) | IsExist(elements, EditorBottomBarElements.ZoomCombo) | IsExist(elements, EditorBottomBarElements.Navigator) | IsExist(elements, EditorBottomBarElements.Split);
                        break;
                    }
                    case EditorBottomBarBorderElements.BeforeAfterLeftBorder:
                    {
                        isExist = IsExist(elements, EditorBottomBarElements.Navigator);
                        break;
                    }
                    default:
                    {
                        throw new ArgumentOutOfRangeException();
                    }
                }
            }

            return isExist ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// True only when every bit of element is also set in elements, so a combined flag value
        /// needs all of its parts.
        /// </summary>
        private static bool IsExist(EditorBottomBarElements elements, EditorBottomBarElements element)
        {
            return (elements & element) == element;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }
    }

    public partial class EditorBottomBarControl : UserControl
    {
        public EditorBottomBarControl()
        {
            InitializeComponent();
        }
    }
}
