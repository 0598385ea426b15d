namespace Braveren.RenroTia.Api
{
    using Braveren.TaltaNia;

    /// <summary>
    /// Defines the model of a connector between a storyline range and a timeline range.
    /// </summary>
    public interface IStorylineConnectorModel : IRangeConnectorModel<MTime>
    {
        /// <summary>
        /// Gets the type of the connected clip
        /// </summary>
        string ConnectedClipType { get; }
    }
}
