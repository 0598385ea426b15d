using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Markup converter from the timeline media editor's mode to a Visibility: shown in the default mode
    /// (no mode, or an enum's first value), collapsed in any other; InverseMode turns it round.
    /// </summary>
    public class TMEMOModeToDefaultVisibilityConverter : MarkupExtension, IValueConverter
    {
        public bool InverseMode { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isDefault = value == null || (value is Enum && System.Convert.ToInt64(value, CultureInfo.InvariantCulture) == 0);
            return isDefault != InverseMode ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
