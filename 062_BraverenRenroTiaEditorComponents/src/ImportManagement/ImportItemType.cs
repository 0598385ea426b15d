
/*
 * Kinds of source an import item can come from.
 */
namespace Braveren.RenroTia.EditorComponents.Import.ImportManagement
{
    public enum ImportItemType
    {
        Wpd,
        File,
        DVD,
        StopMotion,
        ScanForMedia
    }
}
