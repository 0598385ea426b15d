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
        /// <summary>
        /// Returns 1 when the bound alignment equals the converter parameter and 0 otherwise, so
        /// each alignment button binds the same value with its own parameter.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only int binding targets are allowed; any other target type throws.
            if (targetType != typeof(int)) { throw new InvalidOperationException("The target must be a int!"); }
            if (value is TextAlignTypes) {
                // The parameter must be a TextAlignTypes value, or this cast throws.
                if ((TextAlignTypes)value == (TextAlignTypes)parameter)
                    return 1;
                else
                    return 0;
            }
            return 0;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; binding back throws.
            throw new NotSupportedException();
        }
    }

    [ValueConversion(typeof(TextFlowTypes), typeof(string))]
    public class TextFlowTypesToIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns the skin geometry resource for the flow type; a value that is not a
            // TextFlowTypes, or an unlisted member, yields an empty string.
            if (value is TextFlowTypes) {
                switch ((TextFlowTypes)value) {
                    case TextFlowTypes.VerticalLeftToRightTopToBottom:
                        return Application.Current.Resources["Skin_TextFlowLeftRightBottomTop_Geometry"];
                    case TextFlowTypes.VerticalRightToLeftBottomToTop:
                        return Application.Current.Resources["Skin_TextFlowRightLeftBottomTop_Geometry"];
                    case TextFlowTypes.VerticalLeftToRightBottomToTop:
                        return Application.Current.Resources["Skin_TextFlowLeftRightTopBottom_Geometry"];
                    case TextFlowTypes.VerticalRightToLeftTopToBottom:
                        return Application.Current.Resources["Skin_TextFlowRightLeftTopBottom_Geometry"];
                    case TextFlowTypes.HorizontalTopToBottomLeftToRight:
                        return Application.Current.Resources["Skin_TextFlowTopBottomLeftRight_Geometry"];
                    case TextFlowTypes.HorizontalTopToBottomRightToLeft:
                        return Application.Current.Resources["Skin_TextFlowTopBottomRightLeft_Geometry"];
                    case TextFlowTypes.HorizontalBottomToTopLeftToRight:
                        return Application.Current.Resources["Skin_TextFlowBottomTopLeftRight_Geometry"];
                    case TextFlowTypes.HorizontalBottomToTopRightToLeft:
                        return Application.Current.Resources["Skin_TextFlowBottomTopRightLeft_Geometry"];
                }
            }
            return "";
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
