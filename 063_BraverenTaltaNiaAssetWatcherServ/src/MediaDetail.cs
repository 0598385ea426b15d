using System;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Braveren.TaltaNia.AssetWatcherService
{
    /// <summary>
    /// Reads a file's details (album, artist, genre, date taken, ...) the way the system's file
    /// browser shows them, by the detail column's index; empty where the system has no such shell.
    /// </summary>
    internal static class MediaDetail
    {
        public static string GetMediaDetail(string path, int column)
        {
            try
            {
                Type shellType = Type.GetTypeFromProgID("Shell.Application");
                if (shellType == null)
                    return String.Empty;
                object shell = Activator.CreateInstance(shellType);
                object folder = Invoke(shell, "NameSpace", Path.GetDirectoryName(path));
                if (folder == null)
                    return String.Empty;
                object item = Invoke(folder, "ParseName", Path.GetFileName(path));
                if (item == null)
                    return String.Empty;
                return Invoke(folder, "GetDetailsOf", item, column) as string ?? String.Empty;
            }
            catch (Exception)
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// The month's name, 1 being January.
        /// </summary>
        public static string MonthConvert(int month)
        {
            return DateTimeFormatInfo.CurrentInfo.GetMonthName(month);
        }

        private static object Invoke(object target, string method, params object[] args)
        {
            return target.GetType().InvokeMember(method, BindingFlags.InvokeMethod, null, target, args);
        }
    }
}
