using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.Export.ExportDVD
{
    /// <summary>
    /// Converter from used drive information to string
    /// </summary>
    public class UsedDriveInfoConverter : IMultiValueConverter
    {
        #region Multibinding converter members
        /// <summary>
        /// Converter function
        /// </summary>
        /// <param name="values">used drive information</param>
        /// <param name="targetType">target type</param>
        /// <param name="parameter">not used</param>
        /// <param name="culture">not used</param>
        /// <returns>string with used drive information</returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string time_string = string.Empty;
            string size_string = string.Empty;
            ulong total_size = 0;
            uint total_time = 0;
            ulong used_size = 0;
            uint used_time = 0;
            bool show_total_values = false;

            // Any missing or wrongly typed value, including boxed values of another numeric type,
            // makes the converter return null.
            try
            {
                total_size = (ulong) values[0];
                total_time = (uint) values[1];
                used_size = (ulong) values[2];
                used_time = (uint) values[3];
                show_total_values = (bool) values[4];
            }
            catch
            {
                return null;
            }

            if (show_total_values)
            {
                size_string = Braveren.RenroTia.ElromexTools.DescriptionHelper.GetSizeDescription(total_size, false);
                time_string = Tools.ExportUtils.GetTimeDescription(total_time);
            }
            else
            {
                // Unsigned subtraction wraps around to a huge value if the used amount exceeds the
                // total.
                size_string = Braveren.RenroTia.ElromexTools.DescriptionHelper.GetSizeDescription(total_size - used_size, false);
                time_string = Tools.ExportUtils.GetTimeDescription(total_time - used_time);
            }

            return String.Format("{0} = {1}", size_string, time_string);
        }

        /// <summary>
        /// Convert back is not supported
        /// </summary>
        /// <param name="value">not used</param>
        /// <param name="targetTypes">not used</param>
        /// <param name="parameter">not used</param>
        /// <param name="culture">not used</param>
        /// <returns>not used</returns>
        public object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
