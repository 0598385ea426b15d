using System.Diagnostics;

namespace Braveren.RenroTia.EditorComponents.Export.FileUpload
{
    /// <summary>
    /// Trace lines of the upload's progress.
    /// </summary>
    internal static class TraceHelper
    {
        public static void WriteLine(string message)
        {
            Trace.WriteLine(message, "FileUpload");
        }
    }
}
