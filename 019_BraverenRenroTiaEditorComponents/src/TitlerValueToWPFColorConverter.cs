/*
 * Adapts Titler color values for the multi-value brush conversion. Each TitlerColor or
 * TitlerGradientBrush is turned into the matching model through TitlerColorHelper, and other
 * values pass through unchanged in their original order. The converted array then goes to a
 * DetailedColorToWPFColorConverter, which builds its brush from the first solid or gradient model
 * it finds. Conversion back is not supported.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

using Braveren.RenroTia.Api;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    [ValueConversion(typeof(TitlerValue), typeof(Brush))]
    public class TitlerValueToWPFColorConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Without any values we just delegate to the DetailedColorToWPFColorConverter.
            if (values == null || values.Length == 0)
            {
                return _converter.Convert(values, targetType, parameter, culture);
            }

            // In the delegate version this method is currently used for, we need to convert both TitlerValues
            // to their corresponding Model version so that DetailedColorToWPFColorConverter can process them.
            List<object> convertedValues = new List<object>();
            // Order is preserved, so the inner converter's first-match rule sees the values in
            // binding order.
            foreach (object val in values)
            {
                if (val is TitlerColor)
                {
                    convertedValues.Add(TitlerColorHelper.TitlerColorToISCBPV((TitlerColor)val));
                }
                else if (val is TitlerGradientBrush)
                {
                    convertedValues.Add(TitlerColorHelper.TitlerGradientBrushToILGBPV((TitlerGradientBrush)val));
                }
                else
                {
                    convertedValues.Add(val);
                }
            }
            
            return _converter.Convert(convertedValues.ToArray(), targetType, parameter, culture);
        }

        /// <summary>
        /// Each instance holds one inner converter, which keeps no state between calls.
        /// </summary>
        DetailedColorToWPFColorConverter _converter = new DetailedColorToWPFColorConverter();

        public object[] ConvertBack(
            object value, 
            Type[] targetTypes,
            object parameter,
            CultureInfo culture
            )
        {
            // Any binding that uses this converter must not push values back to its sources, or it
            // throws here.
            throw new NotSupportedException();
        }
    }
}
