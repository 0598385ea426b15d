namespace Braveren.RenroTia.EditorComponents.Import.ImportManagement
{
    /// <summary>
    /// Outcome of copying one item's data to its destination.
    /// </summary>
    public enum MediaImportStatus
    {
        Success = 0,
        Canceled = 1
    }
}
