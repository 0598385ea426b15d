/*
 * Converts a single brush parameter model to a WPF Brush and back. A solid model becomes a
 * SolidColorBrush. A gradient model becomes a LinearGradientBrush from (0,0) to (1,0), rotated by
 * the negated Angle about its center, with stops paired by index from the color and position
 * lists. ConvertBack creates new models through ClassTypeImplementingInterface.CreateInstance and
 * copies the color channels and stop offsets; the angle is taken only from a double converter
 * parameter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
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
    public class ModelColorToWPFColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Brush and its base types pass; a more specific target such as SolidColorBrush
            // throws.
            if (!targetType.IsAssignableFrom(typeof(Brush)))
            {
                throw new InvalidOperationException("The target must be a Brush!");
            }

            // The solid check comes first, so a value that implements both interfaces becomes a
            // solid brush.
            if (value is ISolidColorBrushParameterValue)
            {
                ISolidColorBrushParameterValue solid = value as ISolidColorBrushParameterValue;
                return new SolidColorBrush(new Color { A = solid.ColorA, R = solid.ColorR, G = solid.ColorG, B = solid.ColorB });
            }

            if (value is ILinearGradientBrushParameterValue)
            {
                ILinearGradientBrushParameterValue gradient = value as ILinearGradientBrushParameterValue;
                // If the counts differ, the mismatch is logged and null is returned so the
                // position list is never over-indexed.
                if (gradient.Colors.Count != gradient.ColorPositionPercents.Count)
                {
                    ResDebug.wPrintf(RD.User, RD.Error, "ModelGradientToWPFGradientConverter::Convert - The models color count does not match the models color position percent. \n");
                    return null;
                }

                GradientStopCollection stops = new GradientStopCollection();
                int i = 0;
                foreach (ISolidColorBrushParameterValue color in gradient.Colors)
                {
                    // For example, red and blue with positions 0.25 and 0.75 give stops at 0.25
                    // and 0.75. WPF paints solid red before the first stop and solid blue after
                    // the second.
                    GradientStop stop = new GradientStop(new Color { A = color.ColorA, R = color.ColorR, G = color.ColorG, B = color.ColorB }, gradient.ColorPositionPercents[i]);
                    stops.Add(stop);
                    i++;
                }

                LinearGradientBrush brush = new LinearGradientBrush(stops, new Point(0.0, 0.0), new Point(1.0, 0.0));
                // The rotation pivots on the brush's relative center. The negated angle means an
                // Angle of 90 turns the left-to-right gradient so that it runs upward.
                brush.RelativeTransform = new RotateTransform(-gradient.Angle, 0.5, 0.5);
                return brush;
            }

            // Null and every other value type give no brush.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The target must accept the base model interface, so a target of a specific model
            // type throws.
            if (!targetType.IsAssignableFrom(typeof(IBrushParameterValue)))
            {
                throw new InvalidOperationException("The target must be assignable from IBrushParameterValue!");
            }

            if (value is SolidColorBrush)
            {
                SolidColorBrush brush = value as SolidColorBrush;
                ISolidColorBrushParameterValue solid = ClassTypeImplementingInterface.CreateInstance<ISolidColorBrushParameterValue>();
                solid.ColorA = brush.Color.A;
                solid.ColorR = brush.Color.R;
                solid.ColorG = brush.Color.G;
                solid.ColorB = brush.Color.B;
                // A new model is returned rather than editing the source's existing model.
                return solid;
            }

            if (value is LinearGradientBrush)
            {
                LinearGradientBrush brush = value as LinearGradientBrush;
                ILinearGradientBrushParameterValue gradient = ClassTypeImplementingInterface.CreateInstance<ILinearGradientBrushParameterValue>();
                // If no gradient model can be created, the method falls through to the final null.
                if (gradient != null)
                {
                    // When the parameter is not a double, the angle keeps the new instance's
                    // default. The brush's RelativeTransform is not read.
                    if (parameter is double)
                    {
                        gradient.Angle = (double)parameter;
                    }

                    gradient.Colors = new List<ISolidColorBrushParameterValue>();
                    gradient.ColorPositionPercents = new List<double>();
                    foreach (GradientStop stop in brush.GradientStops)
                    {
                        ISolidColorBrushParameterValue solid = ClassTypeImplementingInterface.CreateInstance<ISolidColorBrushParameterValue>();
                        solid.ColorA = stop.Color.A;
                        solid.ColorR = stop.Color.R;
                        solid.ColorG = stop.Color.G;
                        solid.ColorB = stop.Color.B;
                        gradient.Colors.Add(solid);
                        gradient.ColorPositionPercents.Add(stop.Offset);
                    }
                    return gradient;
                }
            }

            // Null and any other brush type give null.
            return null;
        }
    }
}
