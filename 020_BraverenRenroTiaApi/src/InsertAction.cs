namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Delegate for inserting into a timeline.
    /// </summary>
    /// <param name="objData">the media mingle to insert.</param>
    /// <returns>true, if insert operation succeeded, otherwise false.</returns>
    public delegate bool InsertAction(object objData);
}
