namespace Braveren.RenroTia.Api
{
    using Braveren.TaltaNia.AssetDb;

    /// <summary>
    /// Callback delegate when library needs to open library editor
    /// </summary>
    public delegate bool OpenLibraryEditorHandler(IDbObject dbObject);
}
