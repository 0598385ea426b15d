/*
 * Kind of asset an import item holds. The values run 0 to 4 and are not bit flags, so Video (3) is
 * not the same as Picture | Audio.
 */
namespace Braveren.RenroTia.Api.Import.ImportManagement
{
    [System.ComponentModel.TypeConverter(typeof(LocalizationTools.EnumLocalizationConverter))]
    [LocalizationTools.SetLocalizationDictionary(null, "Import/LocalizableStrings.xaml")]
    public enum ImportItemAssetType
    {
        Unknown = 0x0,

        Picture = 0x1,

        Audio = 0x2,

        Video = 0x3,

        Project = 0x4,
    }
}
