namespace Braveren.TaltaNia
{
    /// <summary>
    /// The export modules' form of the media manager's feature activation: it carries the same
    /// feature id.
    /// </summary>
    public class FeatureActivationEventArgs : MediaFeatureActivationEventArgs
    {
    }
}
