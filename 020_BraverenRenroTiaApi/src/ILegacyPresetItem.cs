namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// One motion preset slot shown in the title editor's preset list; the editor recognises a
    /// click on such an item by its DataContext.
    /// </summary>
    public interface ILegacyPresetItem
    {
    }
}
