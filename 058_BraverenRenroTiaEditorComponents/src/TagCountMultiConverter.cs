/*
 * Formats a selected count and a total count for a multi-binding as a short parenthesised label,
 * for one-way binding only.
 */
using System;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    class TagCountMultiConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        /// <summary>
        /// Expects two boxed ints, selected then total. Equal counts give "(5)", zero of zero gives
        /// an empty string, and otherwise the result reads "(2/5)".
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int selectedCount = (int)values[0];
            int totalCount = (int)values[1];
            if (selectedCount == totalCount)
            {
                if (totalCount == 0)
                {
                    return "";
                }
                else
                {
                    return "(" + totalCount + ")";
                }
            }
            else
            {
                return "(" + selectedCount + "/" + totalCount + ")";
            }
        }

        /// <summary>
        /// No reverse conversion; returns null.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
        #endregion
    }
}
