namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The timeline model of the disc editor.
    /// </summary>
    public interface IDVDTimelineModel : ITimelineModel
    {
    }
}
