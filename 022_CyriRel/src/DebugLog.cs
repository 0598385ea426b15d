using System;

namespace CyriRel
{
    /// <summary>
    /// Trace output of the capture wrappers by component and level.
    /// </summary>
    public class DebugLog
    {
        public const uint ErrorLevel = 0;
        public const uint WarningLevel = 1;
        public const uint EventLevel = 2;
        public const uint VerboseLevel = 3;
        public const uint BasicLavel = ErrorLevel;

        public static void Trace(uint component, uint level, string message)
        {
            System.Diagnostics.Trace.Write(string.Format("[{0}:{1}] {2}", component, level, message));
        }
    }
}
