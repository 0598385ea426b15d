/*
 * Handler signature for basic white balance events, receiving the sender and an
 * EffectColorBasicWhiteBalanceEventArgs.
 */
namespace Braveren.RenroTia.Api
{
    public delegate void EffectColorBasicWhiteBalanceEventHandler(object sender, EffectColorBasicWhiteBalanceEventArgs e);
}
