namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Raised by an effect editor model for an event that its view handles.
    /// </summary>
    public delegate void EffectModelEventHandler(object sender, EffectModelEventEnum type, EffectModelEventArgsBase e);
}
