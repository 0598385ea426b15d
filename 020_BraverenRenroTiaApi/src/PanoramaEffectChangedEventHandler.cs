/*
 * Callback given the operator property of a panorama effect that changed.
 */
namespace Braveren.RenroTia.Api
{
    using Braveren.TaltaNia;


    public delegate void PanoramaEffectChangedEventHandler(IOperatorProperty property);
}
