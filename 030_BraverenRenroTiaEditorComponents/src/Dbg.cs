/*
 * Writes debug lines through ResDebug under a fixed user id, tagging each with a one-letter level
 * prefix and ending it with a newline. The three-argument form puts the source before the message,
 * so Write(DbgLevel.General, "BarTool.OnOpening", "Start") emits "[G] BarTool.OnOpening: Start".
 */
using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.Smart
{
    public static class Dbg
    {
        private const uint USER_ID = 790;

        public static void Write(DbgLevel level, string message)
        {
            ResDebug.wPrintf(USER_ID, (uint)level, GetPrefix(level) + message + "\n");
        }
        public static void Write(DbgLevel level, string source, string message)
        {
            ResDebug.wPrintf(USER_ID, (uint)level, GetPrefix(level) + source + ": " + message + "\n");
        }

        private static string GetPrefix(DbgLevel level)
        {
            switch (level)
            {
                case DbgLevel.Error:
                    return "[E] ";
                case DbgLevel.Warning:
                    return "[W] ";
                case DbgLevel.General:
                    return "[G] ";
                case DbgLevel.Special:
                    return "[S] ";
                // Levels not listed get no prefix.
                default:
                    return "";
            }
        }
    }
}
