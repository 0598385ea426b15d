/*
 * Chooses a numbered geometry resource for a button from its place among the visible children of
 * its parent StackPanel, so the numbers stay consecutive when some buttons are collapsed. Only the
 * first bound value is read.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class SkinToolNumberGeometryConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length == 0)
            {
                return null;
            }
            Button button = values[0] as Button;
            if (button == null || button.Visibility == Visibility.Collapsed)
            {
                return null;
            }
            StackPanel sp = button.Parent as StackPanel;
            if (sp == null || sp.Children == null)
            {
                return null;
            }

            // Counting starts at 1 and adds one for each visible sibling before the button; with
            // children [A visible, B collapsed, button], the result is 2, giving the key
            // SkinToolNumber2Geometry.
            int displayIndex = 1;
            for (int i = 0; i < sp.Children.Count; ++i)
            {
                if (sp.Children[i] == button)
                {
                    break;
                }

                if (sp.Children[i].Visibility != Visibility.Collapsed)
                {
                    displayIndex++;
                }
            }
            // FindResource throws if no resource has the built key.
            return Application.Current.FindResource(string.Format("SkinToolNumber{0}Geometry", displayIndex));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
