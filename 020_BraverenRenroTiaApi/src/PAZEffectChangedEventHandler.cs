/*
 * Callback given the operator property of a PAZ effect that changed.
 */
namespace Braveren.RenroTia.Api
{
    using Braveren.TaltaNia;


    public delegate void PAZEffectChangedEventHandler(IOperatorProperty property);
}
