/*
 * Modes an import task can be in, with None as zero.
 */
namespace Braveren.RenroTia.EditorComponents.Import.TaskManagement
{
   public enum TaskMode
   {
       None = 0,
       Import,
       Capture,
       StopMotion,
       Snapshot,
       ScanAndImoprt,
       DownloadAndImport
   }
}
