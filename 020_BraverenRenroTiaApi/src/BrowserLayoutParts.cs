namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Flags naming the visible parts of a library browser view.
    /// </summary>
    [System.Flags]
    public enum BrowserLayoutParts
    {
        CategoriesTree = 0x1,
        Detail = 0x2,
        Header = 0x4,
        ItemHeader = 0x8,
        Items = 0x10,
        ItemViewGrid = 0x20,
        ListView = 0x40,
        SortButtons = 0x80,
        StatusBar = 0x100,
        TabSelection = 0x200,
        Toolbar = 0x400,
        ViewButtons = 0x800,
        All = 0xFFF,
    }
}
