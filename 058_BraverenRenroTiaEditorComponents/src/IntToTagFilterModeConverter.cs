/*
 * Converts TagFilterMode values to the integers 0, 1 and 2 and back again, for use in WPF data
 * binding.
 */
using System;
using System.Windows.Data;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    public class IntToTagFilterModeConverter:IValueConverter
    {
    #region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // The value goes through ToString and Enum.Parse, so either the enum itself or its name
        // string is accepted. A name that is not a member throws.
        switch((TagFilterMode)Enum.Parse(typeof(TagFilterMode), value.ToString()))
        {
            case TagFilterMode.RadioButtonTagFilter:
                return 0;
            case TagFilterMode.CheckboxTagFilter:
                return 1;
            case TagFilterMode.MenuTagFilter:
                return 2;
        }
        // Any TagFilterMode member besides the three listed maps to -1.
        return -1;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // The value has to be a boxed int, or the cast throws.
        switch((int)value)
        {
            case 0:
                return TagFilterMode.RadioButtonTagFilter;
            case 1:
                return TagFilterMode.CheckboxTagFilter;
            case 2:
                return TagFilterMode.MenuTagFilter;
        }
        // Integers outside 0 to 2 return null rather than a mode.
        return null;
    }

    #endregion
    }
}
