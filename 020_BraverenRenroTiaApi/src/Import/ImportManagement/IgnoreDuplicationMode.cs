/*
 * Whether duplicates are skipped during import, kept, or the user is asked each time (value 2).
 * YES is 0.
 */
namespace Braveren.RenroTia.Api.Import.ImportManagement
{
    [System.ComponentModel.TypeConverter(typeof(LocalizationTools.EnumLocalizationConverter))]
    [LocalizationTools.SetLocalizationDictionary(null, "Import/LocalizableStrings.xaml")]
    public enum IgnoreDuplicationMode
    {
        YES = 0,
        NO = 1,
        AskAllways = 2
    }
}
