using System;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

using Braveren.RenroTia.Api;
using Braveren.TaltaNia;

using Colors = System.Windows.Media.Colors;
using RotateTransform = System.Windows.Media.RotateTransform;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
      /// <summary>
      /// Maps a rotation point between model degrees and the normalised coordinates used by the
      /// control.
      /// </summary>
      [ValueConversion(typeof(Point), typeof(Point))]
    public class ModelRotatePointToControlPointConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!targetType.IsAssignableFrom(typeof(Point)))
            {
                throw new InvalidOperationException("The target must be a Point!");
            }

            if (value is Point)
            {
                Point point = (Point)value;

                // Convert the model rotation values which are in the range from -180 to 180
                // in increment of 1, to the control rotation values which are in the range 
                // of 0.0 to 1.0.
                double x = (180.0 + point.X) / 360.0;
                double y = (180.0 + point.Y) / 360.0;

                return new Point(x, y);
            }

            // A non-Point value gives the centre, which is where a zero model rotation lands.
            return new Point(0.5, 0.5);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!targetType.IsAssignableFrom(typeof(Point)))
            {
                throw new InvalidOperationException("The target must be a Point!");
            }

            if (value is Point)
            {
                Point point = (Point)value;

                // Convert the control rotation values which are in the range of 0.0 to 1.0, to 
                // the model rotation values which are in the range from -180 to 180 in increment of 1.
                double x = 360.0 * point.X - 180.0;
                double y = 360.0 * point.Y - 180.0;

                return new Point(x, y);
            }

            // A non-Point value gives zero rotation, matching the centre default of the forward
            // conversion.
            return new Point(0.0, 0.0);
        }
    }
}
