namespace Braveren.RenroTia.EditorComponents.Smart
{
    /// <summary>
    /// The smart model that builds a slide project; published so a bar tool can create one.
    /// </summary>
    public interface ISlideSmartModel : ISmartModel
    {
    }
}
