namespace Braveren.RenroTia.EditorComponents.Smart
{
    /// <summary>
    /// Ids of the smart editor's ribbon buttons; each SmartToolAction carries one, cast to int.
    /// </summary>
    public enum SmartRibbonIds
    {
        Preview,
        Editor,
        Export
    }
}
