/*
 * Converts between the editor's brush parameter models and WPF brushes for a multi-binding.
 * Convert takes the first non-null bound value that is a solid or linear gradient model and builds
 * a SolidColorBrush or a left-to-right LinearGradientBrush rotated about its center. ConvertBack
 * does the reverse and returns a two-slot array: slot 0 holds a solid model and slot 1 a gradient
 * model, and the unused slot is null. New models come from
 * ClassTypeImplementingInterface.CreateInstance, so the bound sources receive fresh objects rather
 * than edited ones.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

using Braveren.AppFramework;
using Braveren.TaltaNia;

using Color = System.Windows.Media.Color;
using RotateTransform = System.Windows.Media.RotateTransform;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    [ValueConversion(typeof(IBrushParameterValue), typeof(Brush))]
    public class DetailedColorToWPFColorConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The target must accept a Brush, so Brush or object pass; a narrower target such as
            // SolidColorBrush throws.
            if (!targetType.IsAssignableFrom(typeof(Brush)))
            {
                throw new InvalidOperationException("The target must be a Brush!");
            }

            ISolidColorBrushParameterValue solid = null;
            ILinearGradientBrushParameterValue gradient = null;
            // The loop stops at the first value that is either kind of model, and later values are
            // ignored. Values that are neither kind leave both locals null.
            foreach (object value in values.Where(value => value != null))
            {
                solid = value as ISolidColorBrushParameterValue;
                if (solid != null)
                {
                    break;
                }
                gradient = value as ILinearGradientBrushParameterValue;
                if (gradient != null)
                {
                    break;
                }
            }

            if (solid != null)
            {
                return new SolidColorBrush(new Color { A = solid.ColorA, R = solid.ColorR, G = solid.ColorG, B = solid.ColorB });
            }

            if (gradient != null)
            {
                // Colors pair with positions by index, so a count mismatch is logged and yields no
                // brush instead of indexing past the shorter list.
                if (gradient.Colors.Count != gradient.ColorPositionPercents.Count)
                {
                    ResDebug.wPrintf(RD.User, RD.Error, "ModelGradientToWPFGradientConverter::Convert - The models color count does not match the models color position percent. \n");
                    return null;
                }

                GradientStopCollection stops = new GradientStopCollection();
                int i = 0;
                // The index i walks the positions in step with the colors. For example, two colors
                // with positions 0.0 and 1.0 give stops at the two ends.
                foreach (ISolidColorBrushParameterValue color in gradient.Colors)
                {
                    Color stopColor = new Color { A = color.ColorA, R = color.ColorR, G = color.ColorG, B = color.ColorB };
                    stops.Add(new GradientStop(stopColor, gradient.ColorPositionPercents[i++]));
                }

                // The gradient runs from (0,0) to (1,0) in relative coordinates and is rotated by
                // the negated Angle around the center. With Angle 90 the rotation is -90, so the
                // gradient runs bottom to top on screen.
                return new LinearGradientBrush(stops, new Point(0.0, 0.0), new Point(1.0, 0.0))
                {
                    RelativeTransform = new RotateTransform(-gradient.Angle, 0.5, 0.5)
                };
            }

            // Reached when no value is a model of either kind, including when every value is null.
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Count counts every projected element whatever its bool value, so this throws only
            // when fewer than two target types are bound.
            if (targetTypes.Select(p => !p.IsAssignableFrom(typeof(IBrushParameterValue))).Count() < 2)
            {
                throw new InvalidOperationException("The target must be assignable from IBrushParameterValue!");
            }

            SolidColorBrush solidBrush = value as SolidColorBrush;
            if (solidBrush != null)
            {
                ISolidColorBrushParameterValue solid = ClassTypeImplementingInterface.CreateInstance<ISolidColorBrushParameterValue>();
                solid.ColorA = solidBrush.Color.A;
                solid.ColorR = solidBrush.Color.R;
                solid.ColorG = solidBrush.Color.G;
                solid.ColorB = solidBrush.Color.B;
                // The solid model goes into slot 0, and slot 1 gets null.
                return new object[] { solid, null };
            }

            LinearGradientBrush gradientBrush = value as LinearGradientBrush;
            if (gradientBrush != null)
            {
                ILinearGradientBrushParameterValue gradient = ClassTypeImplementingInterface.CreateInstance<ILinearGradientBrushParameterValue>();
                gradient.Colors = new List<ISolidColorBrushParameterValue>();
                gradient.ColorPositionPercents = new List<double>();
                // The angle is set only when the converter parameter is a boxed double. The
                // brush's RelativeTransform is never read back.
                if (parameter is double)
                {
                    gradient.Angle = (double)parameter;
                }

                // Each stop adds one color and its Offset in stop order, so the two lists keep
                // equal counts as Convert requires.
                foreach (GradientStop stop in gradientBrush.GradientStops)
                {
                    ISolidColorBrushParameterValue solid = ClassTypeImplementingInterface.CreateInstance<ISolidColorBrushParameterValue>();
                    solid.ColorA = stop.Color.A;
                    solid.ColorR = stop.Color.R;
                    solid.ColorG = stop.Color.G;
                    solid.ColorB = stop.Color.B;
                    gradient.Colors.Add(solid);
                    gradient.ColorPositionPercents.Add(stop.Offset);
                }
                return new object[] { null, gradient };
            }

            // Any other value, including null, gives two nulls.
            return new object[2];
        }
    }
}
