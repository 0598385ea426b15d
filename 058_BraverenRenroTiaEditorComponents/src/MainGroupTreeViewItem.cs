namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Top entry of a group tree, under which the tree's own items are hung.
    /// </summary>
    public class MainGroupTreeViewItem : GroupTreeViewItem
    {
    }
}
