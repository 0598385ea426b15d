/*
 * Whether imported files keep their original name or get a custom one. Original is 0, the default.
 */
namespace Braveren.RenroTia.Api.Import.ImportManagement
{
    [System.ComponentModel.TypeConverter(typeof(LocalizationTools.EnumLocalizationConverter))]
    [LocalizationTools.SetLocalizationDictionary(null, "Import/LocalizableStrings.xaml")]
    [System.Serializable]
    public enum FilenameType
    {
        Original = 0,

        Custom = 1
    }
}
