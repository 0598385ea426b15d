using System;
using System.Collections.Generic;

namespace Braveren.AppFramework
{
    /// <summary>
    /// Finds leaks: the objects that should be collected are held weakly, and each registration
    /// traces those among them that are still alive.
    /// </summary>
    public static class MemDebug
    {
        private const uint TraceUser = 205u;
        private const uint TraceLevel = 10u;

        private static readonly List<KeyValuePair<WeakReference, string>> _tracked = new List<KeyValuePair<WeakReference, string>>();

        /// <summary>
        /// Registers an object that its owner has let go of.
        /// </summary>
        public static void ShouldCollect(object obj, string owner, string description)
        {
            if (obj == null || !ResDebug.Is_wPrintf_User_Level_Active(TraceUser, TraceLevel))
            {
                return;
            }
            lock (_tracked)
            {
                _tracked.RemoveAll(entry => !entry.Key.IsAlive);
                foreach (KeyValuePair<WeakReference, string> entry in _tracked)
                {
                    ResDebug.wPrintf(TraceUser, TraceLevel, "MemDebug: still alive: " + entry.Value + "\n");
                }
                _tracked.Add(new KeyValuePair<WeakReference, string>(new WeakReference(obj), owner + ": " + description));
            }
        }
    }
}
