/*
 * Builds display text for a multi-binding of three values, a timecode string, an MTime and a frame
 * rate, by joining the string with the MTime's seconds as formatted by ValueConverterSecondsToTime
 * at that frame rate.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Braveren.AppFramework.WPF;
using Braveren.ElrenoServices;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    public class SecToFrameConverter : IMultiValueConverter
    {
        #region Implementation of IMultiValueConverter

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // If any binding value is not yet available, the result is an empty string.
            object firstDependencyObject = values.FirstOrDefault(p => p == DependencyProperty.UnsetValue);
            if (firstDependencyObject != null)
            {
                return string.Empty;
            }
            // The casts assume the order string, MTime, double, and a value of another type
            // throws.
            string timecode = (string)values[0];
            MTime time = (MTime)values[1];
            double fps = (double)values[2];
            ValueConverterSecondsToTime secondsToTimeCconverter = new ValueConverterSecondsToTime();
            // The frame rate is passed as the converter parameter.
            object convertedTimecode = secondsToTimeCconverter.Convert(time.Seconds, typeof(double), fps, null);

            // The two parts are joined with one space between them.
            return String.Format("{0} {1}", timecode, convertedTimecode);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
