/*
 * Declares a callback that receives feature activation event data.
 */
namespace Braveren.TaltaNia
{
    public interface IFeatureActivationProgress
    {
        void OnFeatureActivation(FeatureActivationEventArgs args);
    }
}
