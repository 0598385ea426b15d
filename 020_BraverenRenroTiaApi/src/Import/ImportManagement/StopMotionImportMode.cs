/*
 * Whether stop-motion frames are imported as video, as photos, or both. VIDEO is 0, the default.
 */
namespace Braveren.RenroTia.Api.Import.ImportManagement
{
    [System.ComponentModel.TypeConverter(typeof(LocalizationTools.EnumLocalizationConverter))]
    [LocalizationTools.SetLocalizationDictionary(null, "Import/LocalizableStrings.xaml")]
    public enum StopMotionImportMode
    {
        VIDEO, 
        PHOTO,
        BOTH
    }
}
