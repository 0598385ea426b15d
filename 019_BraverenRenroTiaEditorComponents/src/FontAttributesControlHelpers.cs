/*
 * Supplies two one-way WPF value converters for text attributes: one turns an alignment value into
 * a 1 or 0 state by comparing it with the binding's converter parameter, and the other maps a
 * text-flow direction to a geometry taken from the application's resources. Neither converter can
 * convert back.
 */
using Braveren.AppFramework;
using Braveren.TaltaNia;//conversions
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;//conversions
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    // Convert TextAlignTypes to state
    [ValueConversion(typeof(TextAlignTypes), typeof(int))]
    public class TextAlignTypesToStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The target type must be exactly int; any other target type throws instead of
            // returning a value.
            if (targetType != typeof(int)) { throw new InvalidOperationException("The target must be a int!"); }
            if (value is TextAlignTypes) {
                // The parameter is cast without a check, so it must be a TextAlignTypes value; for
                // example, value Center with parameter Center gives 1, and with parameter Left
                // gives 0.
                if ((TextAlignTypes)value == (TextAlignTypes)parameter)
                    return 1;
                else
                    return 0;
            }
            // Any value that is not a TextAlignTypes, including null, gives 0, the unselected
            // state.
            return 0;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Bindings using this converter must be one-way, because converting back always
            // throws.
            throw new NotSupportedException();
        }
    }

    [ValueConversion(typeof(TextFlowTypes), typeof(string))]
    public class TextFlowTypesToIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is TextFlowTypes) {
                switch ((TextFlowTypes)value) {
                    case TextFlowTypes.LeftToRightTopToBottom:
                        return Application.Current.Resources["Skin_TextFlowLeftRightTopBottom_Geometry"];
                    case TextFlowTypes.RightToLeftBottomToTop:
                        return Application.Current.Resources["Skin_TextFlowRightLeftBottomTop_Geometry"];
                    case TextFlowTypes.LeftToRightBottomToTop:
                        return Application.Current.Resources["Skin_TextFlowLeftRightBottomTop_Geometry"];
                    case TextFlowTypes.RightToLeftTopToBottom:
                        return Application.Current.Resources["Skin_TextFlowRightLeftTopBottom_Geometry"];
                    case TextFlowTypes.TopToBottomLeftToRight:
                        return Application.Current.Resources["Skin_TextFlowTopBottomLeftRight_Geometry"];
                    case TextFlowTypes.TopToBottomRightToLeft:
                        return Application.Current.Resources["Skin_TextFlowTopBottomRightLeft_Geometry"];
                    case TextFlowTypes.BottomToTopLeftToRight:
                        return Application.Current.Resources["Skin_TextFlowBottomTopLeftRight_Geometry"];
                    case TextFlowTypes.BottomToTopRightToLeft:
                        return Application.Current.Resources["Skin_TextFlowBottomTopRightLeft_Geometry"];
                }
            }
            // A value that is not a TextFlowTypes, or a member not listed in the switch, gives an
            // empty string instead of a geometry.
            return "";
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
