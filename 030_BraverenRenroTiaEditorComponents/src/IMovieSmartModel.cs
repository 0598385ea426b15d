namespace Braveren.RenroTia.EditorComponents.Smart
{
    /// <summary>
    /// The smart model that builds a movie project; published so a bar tool can create one.
    /// </summary>
    public interface IMovieSmartModel : ISmartModel
    {
    }
}
