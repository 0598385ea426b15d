/*
 * A value converter that can be used directly as a XAML markup extension, since ProvideValue
 * returns the instance itself. Convert copies any non-string sequence into a new list in reverse
 * order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Markup converter that hands a list on in reverse order (the last item first); null stays null.
    /// </summary>
    public class ReversedListConverter : MarkupExtension, IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            IEnumerable items = value as IEnumerable;
            // Strings are sequences of chars, so they are excluded and passed through unchanged,
            // as is anything that is not IEnumerable.
            if (items == null || value is string)
                return value;
            List<object> reversed = new List<object>();
            foreach (object item in items)
                reversed.Insert(0, item);
            return reversed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The conversion is one-way; a binding that writes back gets NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
