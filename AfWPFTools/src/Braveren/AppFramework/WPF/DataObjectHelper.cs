using System;
using System.Windows;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Reads and writes the data of drag-and-drop and clipboard data objects.
    /// </summary>
    public static class DataObjectHelper
    {
        /// <summary>
        /// The data in the format, or null when the object has none or cannot give it.
        /// </summary>
        public static object GetData(IDataObject data, string format)
        {
            if (data == null || !data.GetDataPresent(format))
            {
                return null;
            }
            try
            {
                return data.GetData(format);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static void SetData(IDataObject data, string format, object value)
        {
            data.SetData(format, value);
        }

        /// <summary>
        /// Puts the object itself, not a serialized copy, into the data object; it can be read
        /// back only inside this program.
        /// </summary>
        public static void SetDataNonSerialized(this IDataObject data, string format, object value)
        {
            data.SetData(format, value, false);
        }
    }
}
