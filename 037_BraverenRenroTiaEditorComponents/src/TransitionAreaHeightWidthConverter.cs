using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The height of a clip's transition area: item 0 is the clip's height, item 1 the width of the
    /// transition. The area lies in the clip's upper half (the fade trim area) and is no higher
    /// than the transition is wide, so a clip without a transition has none.
    /// </summary>
    public class TransitionAreaHeightWidthConverter : IMultiValueConverter
    {
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length < 2 || !(values[0] is double) || !(values[1] is double))
                return 0.0;

            double height = (double)values[0];
            double width = (double)values[1];
            return System.Math.Max(0.0, System.Math.Min(height / 2, width));
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
