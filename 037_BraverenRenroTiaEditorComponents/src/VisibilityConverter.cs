using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Markup converter from a value to a Visibility: a value listed in FalseValues collapses, one listed
    /// in TrueValues shows; the lists are comma separated and compared as text. With TrueValues given, a
    /// value in neither list collapses; without, it shows.
    /// </summary>
    public class VisibilityConverter : MarkupExtension, IValueConverter
    {
        public string FalseValues { get; set; }

        public string TrueValues { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = System.Convert.ToString(value, CultureInfo.InvariantCulture);
            if (Contains(FalseValues, text))
                return Visibility.Collapsed;
            if (string.IsNullOrEmpty(TrueValues) || Contains(TrueValues, text))
                return Visibility.Visible;
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private static bool Contains(string list, string text)
        {
            if (string.IsNullOrEmpty(list))
                return false;
            foreach (string item in list.Split(','))
            {
                if (item.Trim() == text)
                    return true;
            }
            return false;
        }
    }
}
