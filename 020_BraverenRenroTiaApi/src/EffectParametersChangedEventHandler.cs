namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Raised when one or more parameter values of an effect have changed.
    /// </summary>
    public delegate void EffectParametersChangedEventHandler(object sender, EffectParametersChangedEventArgs e);
}
