using System;
using System.Windows.Data;
using System.Globalization;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    /// <summary>
    /// Multi-binding converter that ORs its inputs; an empty values array yields false.
    /// </summary>
    public class BooleanOrConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        /// <summary>
        /// Performs an operation on and array of boolean values
        /// Setting the value to true as soon as it sees one true value
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter,
                                                                        CultureInfo culture)
        {
            foreach (var v in values)
            {
                bool isTrue = false;

                // An unset binding counts as false instead of failing the cast; any other non-bool
                // value throws on the cast.
                if (v != System.Windows.DependencyProperty.UnsetValue)
                {
                    isTrue = (bool)v;
                }

                // Returns at the first true, so later values are never cast or checked.
                if (isTrue)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// NOT Supported
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
                                                                               CultureInfo culture)
        {
            // One-way only; a two-way multi-binding using this converter throws when it writes
            // back.
            throw new NotSupportedException();
        }
        #endregion
    }
}
