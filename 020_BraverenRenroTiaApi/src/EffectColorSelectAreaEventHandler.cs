/*
 * Handler signature for select-area colour events, receiving the sender and an
 * EffectColorSelectAreaEventArgs.
 */
namespace Braveren.RenroTia.Api
{
    public delegate void EffectColorSelectAreaEventHandler(object sender, EffectColorSelectAreaEventArgs e);
}
