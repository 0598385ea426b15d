namespace DiscImporter
{
    /// <summary>
    /// Kinds of disc the importer recognises at a path, with the native importer's values.
    /// </summary>
    public enum DiskType
    {
        None = 0,
        DVD = 1,
        BD = 2,
        AVCHD = 3,
        AVCHD_3D = 4,
        DiskTypeInvalid = 5,
        Unknown = 6
    }
}
