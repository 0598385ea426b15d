/*
 * Handler signature for HSL colour adjustment events, receiving the sender and a
 * ColorHSLAdjustEventArgs.
 */
namespace Braveren.RenroTia.Api
{
    public delegate void ColorHSLAdjustEventHandler(object sender, ColorHSLAdjustEventArgs e);
}
