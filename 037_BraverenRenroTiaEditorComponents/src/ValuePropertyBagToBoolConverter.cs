using System;
using System.Windows.Data;
using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Reads a switch from a track's property bag: the bag of the view named ViewGuid within it
    /// holds the switch. The converter parameter is "Name;default", e.g. "ShowWaveForm;true": the
    /// default stands while the bag, the view's bag or the switch is missing.
    /// </summary>
    public class ValuePropertyBagToBoolConverter : IValueConverter
    {
        public string ViewGuid { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string[] parts = (parameter as string ?? string.Empty).Split(';');
            bool result;
            if (parts.Length < 2 || !bool.TryParse(parts[1], out result))
                result = false;

            ValuePropertyBag bag = value as ValuePropertyBag;
            if (bag != null && !string.IsNullOrEmpty(ViewGuid))
                bag = bag.GetProperty<ValuePropertyBag>(ViewGuid);
            ValuePropertyBool property = bag != null ? bag.GetProperty<ValuePropertyBool>(parts[0]) : null;
            return property != null ? property.Value : result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
