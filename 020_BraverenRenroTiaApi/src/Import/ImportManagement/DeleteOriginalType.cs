/*
 * Whether the originals are deleted. YES is 0, so a default-initialized value means YES.
 */
namespace Braveren.RenroTia.Api.Import.ImportManagement
{
    [System.ComponentModel.TypeConverter(typeof(LocalizationTools.EnumLocalizationConverter))]
    [LocalizationTools.SetLocalizationDictionary(null, "Import/LocalizableStrings.xaml")]
    public enum DeleteOriginalType
    {
        YES = 0,
        NO = 1
    }
}
