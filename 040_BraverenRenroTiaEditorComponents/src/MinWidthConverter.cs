/*
 * Used in one-way bindings only: Convert unboxes the incoming value as a double and adds the
 * border amount fixed at construction. ConvertBack throws, so a binding cannot write a value back.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Controls;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.Util
{
    // A converter that adds a bit of additional border to a minimum width value.
    class MinWidthConverter : IValueConverter
    {
        private readonly double _additionalBorder;

        public MinWidthConverter(double additionalBorder)
        {
            _additionalBorder = additionalBorder;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed double; e.g. 300 with an additional border of 20 gives
            // 320.
            return (double) value + _additionalBorder;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
