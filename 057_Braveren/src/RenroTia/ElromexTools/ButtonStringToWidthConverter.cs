/*
 * Converts a WPF Button into a width for a binding. It measures the button's string content with
 * FormattedText in the button's own font family, style, weight, stretch and size, then adds a
 * fixed padding. ConvertBack is not supported.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;

namespace Braveren.RenroTia.ElromexTools
{
    public class ButtonStringToWidthConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || !(value is Button))
            {
                return Visibility.Collapsed;
            }

            Button Button = value as Button;
            // A button whose content is not a plain string, such as an image or a panel, gives a
            // width of 0.
            if (Button.Content == null || !(Button.Content is string))
            {
                return 0;
            }
            string content = Button.Content as string;
            double padding = 20;

            System.Windows.Media.FormattedText ft = new System.Windows.Media.FormattedText(
                content,
                System.Globalization.CultureInfo.CurrentCulture,
                System.Windows.FlowDirection.LeftToRight,
                new System.Windows.Media.Typeface(Button.FontFamily, Button.FontStyle, Button.FontWeight, Button.FontStretch),
                Button.FontSize, Button.Foreground);

            // Example: a label measuring 80 device-independent units wide returns 80 + 20 = 100.
            return ft.Width + padding;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
