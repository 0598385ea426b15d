using System.Collections.Generic;
using System.Diagnostics;

namespace Braveren.AppFramework
{
    /// <summary>
    /// Debug output by user (the area a message belongs to) and level. The output goes to the
    /// trace listeners; the levels switched on per user let callers do extra debug work only when
    /// it is wanted.
    /// </summary>
    public static class ResDebug
    {
        /// <summary>
        /// Named debug users.
        /// </summary>
        public enum debugID : uint
        {
            ID_PROPERTIES = 20,
        }

        private static readonly HashSet<ulong> _activeLevels = new HashSet<ulong>();

        private static ulong Key(uint user, uint level)
        {
            return ((ulong)user << 32) | level;
        }

        public static void Set_wPrintf_Level(uint user, uint level, bool active)
        {
            lock (_activeLevels)
            {
                if (active)
                {
                    _activeLevels.Add(Key(user, level));
                }
                else
                {
                    _activeLevels.Remove(Key(user, level));
                }
            }
        }

        public static bool Is_wPrintf_User_Level_Active(DebugFlag flag)
        {
            return Is_wPrintf_User_Level_Active(flag.user, flag.level);
        }

        public static bool Is_wPrintf_User_Level_Active(uint user, uint level)
        {
            lock (_activeLevels)
            {
                return _activeLevels.Contains(Key(user, level));
            }
        }

        /// <summary>
        /// Writes a message, which ends with its own line break.
        /// </summary>
        public static void wPrintf(uint user, uint level, string message)
        {
            Trace.Write(message, user + "/" + level);
        }

        public static void wPrintf(DebugFlag flag, string message)
        {
            wPrintf(flag.user, flag.level, message);
        }

        public static void wPrintfEx(uint user, uint level, string message)
        {
            wPrintf(user, level, message);
        }
    }
}
