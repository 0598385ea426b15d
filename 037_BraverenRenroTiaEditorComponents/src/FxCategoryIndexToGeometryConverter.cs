/*
 * Picks a geometry resource for an integer index by cycling through resource names given as a
 * string array parameter: index 5 with three names selects the third, since 5 % 3 is 2. It returns
 * null for another target type, a non-integer value or a missing or empty parameter, and
 * ConvertBack always returns null.
 */
using System;
using System.Windows.Media;
using System.Windows;
using System.Globalization;
using System.Windows.Data;
using System.Linq;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    [ValueConversion(typeof(int), typeof(Geometry))]
    public class FxCategoryIndexToGeometryConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(Geometry))
                return null;

            if (!(value is int))
                return null;

            string[] geometries = parameter as string[];
            
            if(geometries == null || geometries.Count() <= 0)
                return null;

            string geomtryName = geometries[(int)value % geometries.Count()];
            // A name missing from the application resources yields null.
            return Application.Current.Resources[geomtryName];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
