namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Tells that whether a custom filter can be shown has changed.
    /// </summary>
    public delegate void CustomFilterCanDisplayChangedHandler();
}
