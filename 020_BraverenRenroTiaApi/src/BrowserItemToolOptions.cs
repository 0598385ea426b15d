namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Registration options of a browser item tool; None makes the tool optional.
    /// </summary>
    public enum BrowserItemToolOptions
    {
        None,
    }
}
