/*
 * Handler signature for selective colour events, receiving the sender and an
 * EffectSelectiveColorEventArgs.
 */
namespace Braveren.RenroTia.Api
{
    public delegate void EffectSelectiveColorEventHandler(object sender, EffectSelectiveColorEventArgs e);
}
