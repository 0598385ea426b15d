namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The import of a file with no metadata to hand on: the file's own, and the default tags and
    /// collections.
    /// </summary>
    public static class MediaImportAccessExtensions
    {
        public static void PrepareFileImport(this IMediaImportAccess importAccess, string filePath)
        {
            importAccess.PrepareFileImport(filePath, null);
        }

        public static Braveren.TaltaNia.AssetDb.DbFileRecord ImportFile(this IMediaImportAccess importAccess)
        {
            return importAccess.ImportFile(null);
        }
    }
}
