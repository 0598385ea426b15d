namespace Braveren.RenroTia.EditorComponents.Export.Settings.ExportMode
{
    /// <summary>
    /// Whether the export names its target file by itself; stored as an int.
    /// </summary>
    public enum AutonamingMode
    {
        Off,
        On
    }
}
