namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Flags for the kinds of files that an import accepts.
    /// </summary>
    [System.Flags]
    public enum AssetImportFileType
    {
        Unknown = 0x1,
        Audio = 0x2,
        AudioMixdown = 0x4,
        AudioObject = 0x8,
        Movie = 0x10,
        Others = 0x20,
        Photo = 0x40,
        Picture = 0x80,
        Project = 0x100,
        Video = 0x200,
    }
}
