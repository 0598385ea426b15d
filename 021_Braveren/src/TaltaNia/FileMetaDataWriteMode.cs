namespace Braveren.TaltaNia
{
    /// <summary>How a file's metadata is written back: preserveAllDates keeps the file's dates.</summary>
    public enum FileMetaDataWriteMode
    {
        preserveAllDates
    }
}
