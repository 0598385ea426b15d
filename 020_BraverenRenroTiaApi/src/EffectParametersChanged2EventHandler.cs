namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Raised when a parameter of an effect has changed at a keyframe position.
    /// </summary>
    public delegate void EffectParametersChanged2EventHandler(object sender, EffectParametersChanged2EventArgs e);
}
