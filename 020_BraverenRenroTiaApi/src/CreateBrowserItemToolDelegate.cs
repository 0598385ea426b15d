namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Creates the model of a browser item tool.
    /// </summary>
    public delegate IBrowserItemToolModel CreateBrowserItemToolDelegate();
}
