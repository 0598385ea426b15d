using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Creates a new column model of a registered library column.
    /// </summary>
    public delegate IBrowserColumnModel BrowserColumnModelCreateDelegate();
}
