namespace Braveren.RenroTia.Api
{
    using Braveren.TaltaNia.AssetDb;


    /// <summary>
    /// The common callback for library item action
    /// </summary>
    /// <param name="dbObject">The current dbobject which will call the library function.</param>
    /// <param name="tag">Additional data which the callback function may need.</param>
    /// <param name="libraryModel">The library model used to decide the behaviour.</param>
    public delegate void ItemActionCallback(IDbObject dbObject, object tag, IMediaLibraryModel libraryModel);
}
