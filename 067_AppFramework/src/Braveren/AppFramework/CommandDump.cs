using System;
using System.IO;

namespace Braveren.AppFramework
{
    /// <summary>
    /// Keeps a text file of the commands run, beside the crash dumps, so a dump shows what the
    /// user did last.
    /// </summary>
    public static class CommandDump
    {
        private static readonly object _lock = new object();
        private static string _fileName;

        /// <summary>
        /// Starts the file "dumpName.commands.txt"; when not enabled, nothing is written.
        /// </summary>
        public static void InitCommandDump(string dumpName, bool enabled)
        {
            lock (_lock)
            {
                _fileName = enabled ? dumpName + ".commands.txt" : null;
                if (_fileName != null)
                {
                    File.WriteAllText(_fileName, string.Empty);
                }
            }
        }

        public static void WriteCommand(string command)
        {
            lock (_lock)
            {
                if (_fileName != null)
                {
                    File.AppendAllText(_fileName, DateTime.Now.ToString("HH:mm:ss.fff") + " " + command + Environment.NewLine);
                }
            }
        }
    }
}
