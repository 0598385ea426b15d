using System;
using Microsoft.Win32;

namespace Braveren.AppFramework
{
    /// <summary>
    /// Facts about the system and the installed build.
    /// </summary>
    public static class OSVersionUtil
    {
        public static bool Is64BitOS
        {
            get { return Environment.Is64BitOperatingSystem; }
        }

        /// <summary>
        /// Windows Vista is version 6.0.
        /// </summary>
        public static bool IsWindowsVistaOrBetter
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6; }
        }

        /// <summary>
        /// Whether the installation under the program's registry path is a beta build.
        /// </summary>
        public static bool IsBetaBuild(string regPath)
        {
            return IsFlagSet(regPath, "BetaBuild");
        }

        /// <summary>
        /// Whether the program runs on a test automation (TAU) machine.
        /// </summary>
        public static bool IsonTAU(string regPath)
        {
            return IsFlagSet(regPath, "TAU");
        }

        private static bool IsFlagSet(string regPath, string valueName)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(regPath))
                {
                    object value = key == null ? null : key.GetValue(valueName);
                    return value != null && Convert.ToInt32(value) != 0;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
