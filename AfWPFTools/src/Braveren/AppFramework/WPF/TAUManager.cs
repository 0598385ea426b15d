using System.Collections.Generic;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Names objects and time measurements of the running program so that test and automation
    /// tools can reach them.
    /// </summary>
    public static class TAUManager
    {
        private static readonly Dictionary<string, object> s_Objects = new Dictionary<string, object>();
        private static readonly Dictionary<string, KeyValuePair<double, string>> s_Measurements = new Dictionary<string, KeyValuePair<double, string>>();

        public static void RegisterObject(string name, object instance)
        {
            lock (s_Objects)
            {
                s_Objects[name] = instance;
            }
        }

        public static void UnregisterObject(string name)
        {
            lock (s_Objects)
            {
                s_Objects.Remove(name);
            }
        }

        /// <summary>
        /// Keeps a measured time in milliseconds with the details of how it was made up.
        /// </summary>
        public static void RegisterMeasurement(string name, double milliseconds, string timing)
        {
            lock (s_Measurements)
            {
                s_Measurements[name] = new KeyValuePair<double, string>(milliseconds, timing);
            }
        }

        /// <summary>
        /// Takes the result of a timed section (a GBMessResult).
        /// </summary>
        public static void TauMessResult(string name, double milliseconds)
        {
            RegisterMeasurement(name, milliseconds, null);
        }
    }
}
