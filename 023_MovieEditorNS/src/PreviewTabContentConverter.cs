using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Braveren.RenroTia.Api;

namespace MovieEditorNS
{
    /// <summary>
    /// Gives a preview tab (a TabItemDataView) the element that the movie editor's view shows for
    /// the tab's mode.
    /// </summary>
    public class PreviewTabContentConverter : IValueConverter
    {
        private readonly Func<PlayerBarViewModes, UIElement> _contentOf;

        public PreviewTabContentConverter(Func<PlayerBarViewModes, UIElement> contentOf)
        {
            _contentOf = contentOf;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TabItemDataView tab = value as TabItemDataView;
            return tab != null ? _contentOf(tab.TabType) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
