namespace Braveren.AppFramework
{
    /// <summary>
    /// Trace output by user and level, written through ResDebug.
    /// </summary>
    public static class DebugLog
    {
        /// <summary>Debug users by area.</summary>
        public static class Mask
        {
            public const uint ClipEditorComponents = 410u;
        }

        /// <summary>Debug levels, the most detailed last.</summary>
        public static class Level
        {
            public const uint Ultra = 30u;
        }

        /// <summary>Kinds of logged information, used as debug users.</summary>
        public enum LogFlag : uint
        {
            GeneralInfo = 1u,
        }

        /// <summary>The level of messages that tell where something happened.</summary>
        public const uint DebugLocation = 20u;

        public static void Trace(uint user, uint level, string format, params object[] args)
        {
            ResDebug.wPrintf(user, level, args == null || args.Length == 0 ? format : string.Format(format, args));
        }

        public static void Trace(DebugFlag flag, string format, params object[] args)
        {
            Trace(flag.user, flag.level, format, args);
        }

        /// <summary>
        /// Writes the formatted message as one line.
        /// </summary>
        public static void Traceln(uint user, uint level, string format, params object[] args)
        {
            ResDebug.wPrintf(user, level, (args == null || args.Length == 0 ? format : string.Format(format, args)) + "\n");
        }

        /// <summary>
        /// Traces the call of a function, with its arguments.
        /// </summary>
        public static void LogFunc(uint user, uint level, string function, params object[] args)
        {
            ResDebug.wPrintf(user, level, function + (args == null || args.Length == 0 ? string.Empty : "(" + string.Join(", ", args) + ")") + "\n");
        }
    }
}
