/*
 * Writes library trace lines through ResDebug.wPrintf, each prefixed with "Library: " and ending
 * in a newline; the methods differ only in the second numeric argument they pass.
 */
using System;
using System.Diagnostics;
using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    class Dbg
    {
        public static void Traceln(string msg)
        {
            ResDebug.wPrintf(6u, 15u, "Library: " + msg + "\n");
        }

        /// <summary>
        /// Conditional("DEBUG") removes calls from builds that do not define DEBUG, including the
        /// building of their message argument; Traceln and TracelnPanel always run.
        /// </summary>
        [Conditional("DEBUG")]
        public static void TracelnV(string msg)
        {
            ResDebug.wPrintf(6u, 16u, "Library: " + msg + "\n");
        }

        public static void TracelnPanel(string msg)
        {
            ResDebug.wPrintf(6u, 17u, "Library: " + msg + "\n");
        }

        [Conditional("DEBUG")]
        public static void TracelnPanelV(string msg)
        {
            ResDebug.wPrintf(6u, 18u, "Library: " + msg + "\n");
        }
        
        public static void TracelnSettings(object instance, string msg)
        {
            // Adds the instance's hash code so lines from different objects can be told apart; a
            // null instance throws here.
            ResDebug.wPrintf(6u, 19u, String.Format("Library ({0}): {1}\n", instance.GetHashCode(), msg));
        }
    }
}
