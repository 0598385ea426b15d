using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace Braveren.AppFramework
{
    /// <summary>
    /// Writes crash dumps of the process with the system's debug help library.
    /// </summary>
    public static class MiniDump
    {
        /// <summary>How much of the process a dump holds.</summary>
        public enum Typ
        {
            /// <summary>Stacks and the memory they point to.</summary>
            Mini,
            /// <summary>Stacks only.</summary>
            Micro,
        }

        private const int MiniDumpNormal = 0x0;
        private const int MiniDumpWithIndirectlyReferencedMemory = 0x40;

        private static bool _miniDumpOnly;

        /// <summary>The name the dumps are given, without the extension.</summary>
        public static string FileName { get; set; }

        /// <summary>The folder the dumps are written to.</summary>
        public static string DumpPath
        {
            get { return Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar); }
        }

        /// <summary>The text file that holds the managed part of a crash report.</summary>
        public static string DumpFileManaged
        {
            get { return Path.Combine(DumpPath, FileName + ".managed.txt"); }
        }

        /// <summary>
        /// Sets the dump name; with microOff, Write writes full mini dumps only.
        /// </summary>
        public static void InitMiniDump(string fileName, bool microOff)
        {
            FileName = fileName;
            _miniDumpOnly = microOff;
        }

        public static bool Write()
        {
            return WriteTyp(_miniDumpOnly ? Typ.Mini : Typ.Micro);
        }

        public static bool WriteTyp(Typ typ)
        {
            string path = Path.Combine(DumpPath, FileName + (typ == Typ.Micro ? ".micro.dmp" : ".dmp"));
            using (FileStream file = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.Write))
            {
                Process process = Process.GetCurrentProcess();
                int type = typ == Typ.Micro ? MiniDumpNormal : MiniDumpWithIndirectlyReferencedMemory;
                return MiniDumpWriteDump(process.Handle, (uint)process.Id, file.SafeFileHandle.DangerousGetHandle(), type, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            }
        }

        [DllImport("dbghelp.dll", SetLastError = true)]
        private static extern bool MiniDumpWriteDump(IntPtr hProcess, uint processId, IntPtr hFile, int dumpType, IntPtr exceptionParam, IntPtr userStreamParam, IntPtr callbackParam);
    }
}
