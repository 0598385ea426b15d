namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Raised when browser items are applied or hovered.
    /// </summary>
    public delegate void BrowserItemExecuteEventHandler(object sender, BrowserItemExecuteEventArgs e);
}
