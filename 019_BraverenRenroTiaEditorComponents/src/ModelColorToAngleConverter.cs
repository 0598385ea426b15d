/*
 * One-way binding converter that reads a linear gradient brush parameter value's Angle for a
 * double target. A target type that cannot accept a double throws InvalidOperationException. Any
 * other value, null included, gives 0.0, and ConvertBack always throws NotSupportedException.
 */
using System;
using System.Windows.Data;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    [ValueConversion(typeof(IBrushParameterValue), typeof(double))]
    public class ModelColorToAngleConverter : IValueConverter
    {
        public object Convert( object value , Type targetType , object parameter , System.Globalization.CultureInfo culture )
        {
            if (!targetType.IsAssignableFrom( typeof( double)))
            {
                throw new InvalidOperationException("The target must be a double!");
            }

            if (value is ILinearGradientBrushParameterValue)
            {
                return (value as ILinearGradientBrushParameterValue).Angle;
            }

            return 0.0;
        }

        public object ConvertBack( object value , Type targetType , object parameter , System.Globalization.CultureInfo culture )
        {
            throw new NotSupportedException();
        }
    }
}
