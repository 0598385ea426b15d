/*
 * Binding converters for the mask shape toolbar. MaskToolTypeToInt returns 1 when a StateButton's
 * CommandParameter names the same enum member as the current tool type, and 0 otherwise.
 * ShapeAspectToIntConverter maps a ShapeAspect value to its integer and back.
 * IsCheckedToBrushConverter chooses one of three brushes from a checked flag and a hover flag.
 * Each converter is stateless apart from the brushes set on the last one.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    ///  图片转换类
    ///  将MaskShapeToolType和StateButton中的CommandParameter进行比较，
    ///  两者相同便将值为1，true进行转换
    ///  否则将为0，false进行转换
    /// </summary>
    public class MaskToolTypeToInt : IMultiValueConverter
    {
        /// <summary>
        /// values[0] is the current tool-type enum value and values[1] the StateButton being
        /// styled; the button's CommandParameter is parsed with the type of values[0], so both
        /// sides are compared as members of one enum.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or empty array returns Binding.DoNothing, which leaves the target property at
            // its current value.
            if (values == null || values.Length < 1)
            {
                return System.Windows.Data.Binding.DoNothing;
            }

            // While either binding has not resolved yet, the button is treated as not selected.
            if (values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue)
            {
                return 0;
            }
            Type tEnum = values[0].GetType();
            // Enum.Parse throws ArgumentException when the text names no member of tEnum, so the
            // CommandParameter has to be a member name of that enum.
            object content = Enum.Parse(tEnum, values[0].ToString()); ;

            Braveren.AppFramework.WPF.StateButton current = (Braveren.AppFramework.WPF.StateButton)values[1];
            if (current != null && current.CommandParameter != null)
            {
                object itemType = Enum.Parse(tEnum, current.CommandParameter.ToString());

                // Both sides are compared by name, e.g. tool type Rectangle and CommandParameter
                // "Rectangle" give 1; any other parameter gives 0.
                if (content != null && itemType != null && content.ToString() == itemType.ToString())
                {
                    return 1;
                }
            }
            return 0;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    [ValueConversion(typeof(Enum), typeof(int))]
    public class ShapeAspectToIntConverter : IValueConverter
    {

        /// <summary>
        /// The value is unboxed to ShapeAspect and returned as its underlying int; null or a
        /// non-enum value gives UnsetValue.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || !typeof(Enum).IsAssignableFrom(value.GetType()))
            {
                //In case value is not a valid object return UnsetValue to prevent the rendering
                return DependencyProperty.UnsetValue;
            }

            ShapeAspect currentShape = (ShapeAspect)value;
            int currentIndex = (int)currentShape;

            return currentIndex;
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a boxed int is turned back into a ShapeAspect; the cast does not check that the
            // number names a defined member.
            if (value == null || !typeof(int).IsAssignableFrom(value.GetType()))
            {
                return DependencyProperty.UnsetValue;
            }

            int itemIndex = (int)value;
            ShapeAspect currentShape = (ShapeAspect)itemIndex;

            return currentShape;
        }
    }

    /// <summary>
    /// 用于shapetype决定显示的背景图片
    /// </summary>
    public class IsCheckedToBrushConverter : IMultiValueConverter
    {
        public Brush DefaultBrush { get; set; }
        public Brush ActiveBrush { get; set; }
        public Brush HoverBrush { get; set; }

        /// <summary>
        /// values[0] is the checked flag and the optional values[1] the hover flag. Checked wins
        /// over hover, so a checked and hovered item gets ActiveBrush; a non-bool entry counts as
        /// false.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length < 1)
            {
                return DefaultBrush;
            }
            if (values[0] is bool && System.Convert.ToBoolean(values[0]))
            {
                return ActiveBrush;
            }
            if (values.Length > 1 && values[1] is bool && System.Convert.ToBoolean(values[1]))
            {
                return HoverBrush;
            }
            return DefaultBrush;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
