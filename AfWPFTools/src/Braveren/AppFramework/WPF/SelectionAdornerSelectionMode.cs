namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// What a plain click does to the selection: Replace selects only the clicked item, Toggle
    /// and Control add or remove it as Ctrl+click does, SelectChildOnClick replaces like Replace
    /// and also takes a click on an element inside the item.
    /// </summary>
    public enum SelectionAdornerSelectionMode
    {
        Replace,
        Toggle,
        Control,
        SelectChildOnClick
    }
}
