/*
 * Supplies the debug category and severity numbers that ElromexTools code passes as the first two
 * arguments to ResDebug.wPrintf.
 */
using System.Resources;
using Braveren.AppFramework;

namespace Braveren.RenroTia.ElromexTools
{
    internal static class RD
    {
        public static uint User = 804;

        public static uint CriticalError = 0;
        public static uint Error = 1;
        public static uint Warning = 2;
        public static uint Info = 3;
        public static uint Perf = 4;
    }
}
